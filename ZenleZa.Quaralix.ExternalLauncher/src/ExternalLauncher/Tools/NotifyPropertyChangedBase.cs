using System.ComponentModel;

namespace ZenleZa.Quaralix.ExternalLauncher.Tools
{
    /// <summary>
    /// Prostsza wersja INotifyPropertyChanged, w której nie używa się obiektu
    /// reprezentującego właściwość
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Zdarzenie podnoszone w momencie zmiany wartości
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Zgłasza zmianę właściwości <paramref name="property"/>
        /// </summary>
        /// <param name="property">Właściwość, która uległa zmianie</param>
        protected void OnPropertyChanged(string property)
        {
            // Raising with no subscribers does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Zgłasza zmianę właściwości o podanych nazwach
        /// </summary>
        /// <param name="properties">Lista właściwości, które uległy zmianie</param>
        protected void OnPropertyChanged(params string[] properties)
        {
            // One event per name, in the order given. An empty array raises nothing. A null array
            // throws only when there is a subscriber.
            if (PropertyChanged != null)
                foreach (string property in properties)
                    PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
