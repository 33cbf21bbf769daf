/*
 * Base for types that raise INotifyPropertyChanged.PropertyChanged; derived types call
 * OnPropertyChanged with the name of each property that changed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace ArenaInstaller
{
    public abstract class PropertyNotifyBase : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        /// <summary>
        /// Conditional("DEBUG") means calls to this method only run in builds that define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(String propertyName)
        {
            // Look up the property by name on this object.
            var property = TypeDescriptor.GetProperties(this)[propertyName];
        }
        
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // The handler is copied to a local first so that a subscriber removed between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
