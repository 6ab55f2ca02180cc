/*
 * Supplies the to-do service client for one address. IsConnected only asks whether any network
 * interface is up, not whether the service answers; the WCF channel is built over BasicHttpBinding
 * on first use and then reused.
 */
using Garvifen.BusinessObjects.KioskApi.Contracts;
using Interfaces.Modules;
using System.Net.NetworkInformation;
using System.ServiceModel;

namespace KioskToDo.Modules
{
    public class ConnectionManager: IConnectionManager
    {
        private readonly string _address;
        private IToDoService _toDoService;

        public ConnectionManager(string address)
        {
            _address = address;
        }

        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        public IToDoService ToDoService => _toDoService ?? (_toDoService = new ChannelFactory<IToDoService>(new BasicHttpBinding(), _address).CreateChannel());
    }
}
