/*
 * Keeps free and VIP server lists for binding; both commands store the chosen server in Globals,
 * then call the server window's GoMain.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using PeldeTor.Global;
namespace PeldeTor.ViewModels

{
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<LocationData> FreeServers { get; set; }
        public ObservableCollection<LocationData> VIPServers { get; set; }
        public MainViewModel()
        {
            // The last instance constructed is the one Globals points to.
            Globals.MainViewModel = this;
            FreeServers = new ObservableCollection<LocationData>();
             VIPServers = new ObservableCollection<LocationData>();
        }
        /// <summary>
        /// Expression-bodied, so each read builds a new RelayCommand.
        /// </summary>
        public ICommand SelectVIPCommand=>   new RelayCommand((x) =>
            {
                Globals.IsSelected = true;
                // A parameter that is not a LocationData stores null here, yet IsSelected is still
                // set to true.
                Globals.SelectedLocation = x as LocationData;
                Globals.ServerWindow.GoMain();
                 
            });
        public ICommand SelectFreeCommand => new RelayCommand((x) =>
        {
            Globals.IsSelected = true;
            Globals.SelectedLocation = x as LocationData;
            Globals.ServerWindow.GoMain();

        });

    }
}
