/*
 * Live holder of a slide's transition key, attached to the slide as an extension. It copies the
 * key to and from SlideSaveInfo.TransitionKey. It raises PropertyChanged when the key changes, so
 * bound views can update.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint
{
    public class SlideTransitionExtension : IExtension<Slide>, IExtensionSavable<SlideSaveInfo>, INotifyPropertyChanged
    {
        private string _transitionKey;
        public string TransitionKey
        {
            get { return _transitionKey; }
            set
            {
                // Assigning the current value returns early, so no change notification fires.
                if (_transitionKey == value)
                {
                    return;
                }
                _transitionKey = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Attaching and detaching need no work, because the key lives only in this object.
        /// </summary>
        public void Attached(Slide owner)
        {
        }

        public void Detached(Slide owner)
        {
        }

        /// <summary>
        /// Only sets a member on the passed object; the reference itself is never replaced.
        /// </summary>
        public void GetSaveInfo(ref SlideSaveInfo saveInfo)
        {
            saveInfo.TransitionKey = TransitionKey;
        }

        public void SetSaveInfo(SlideSaveInfo saveInfo)
        {
            // Goes through the property setter, so loading a different key raises PropertyChanged.
            TransitionKey = saveInfo.TransitionKey;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
