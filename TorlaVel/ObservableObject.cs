using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorlaVel
{
    /// <summary>
    /// Base of the page view models: raises PropertyChanged for the named property (the caller's
    /// name when none is given).
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
