using System.ComponentModel;
using Velledex.Dragon.FileTransferUtility.Plugin.Api.Platforms;

namespace Velledex.Dragon.FileTransferUtility.App.Api.Platforms
{
    /// <summary>
    /// One platform as the platforms model lists it and as a workflow runs against it. A platform is
    /// connected when it is made; the platforms model marks it disconnected when it drops out.
    /// </summary>
    internal sealed class Platform : IPlatformModel, IPlatform
    {
        private string _connectionType;
        private bool _isConnected = true;

        public Platform(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string ConnectionType
        {
            get { return _connectionType; }
            set
            {
                _connectionType = value;
                OnPropertyChanged("ConnectionType");
            }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                _isConnected = value;
                OnPropertyChanged("IsConnected");
                OnPropertyChanged("ConnectionStatus");
            }
        }

        public string ConnectionStatus
        {
            get { return _isConnected ? "Connected" : "Disconnected"; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
