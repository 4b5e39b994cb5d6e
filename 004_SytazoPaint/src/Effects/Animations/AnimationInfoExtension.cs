using System;
using System.ComponentModel;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 动画附加项。包含动画的基本信息。
    /// </summary>
    public class AnimationInfoExtension : IExtension<IAnimation>, INotifyPropertyChanged
    {
        #region Fields

        private string _id;
        private int _number;
        private AnimationTrigger _trigger;
        private AnimationCategory _category;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the <c>Id</c>.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id
        {
            get { return _id; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentException("Invalid animation id.");

                if (this._id == value)
                    return;

                this._id = value;

                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or sets the animation sequence number.
        /// </summary>
        /// <value>The animation sequence number.</value>
        public int Number
        {
            get { return this._number; }
            set
            {
                if (this._number == value)
                    return;

                this._number = value;

                this.RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// Gets or sets the animation trigger.
        /// </summary>
        /// <value>
        /// The animation trigger.
        /// </value>
        public AnimationTrigger Trigger
        {
            get { return this._trigger; }
            set
            {
                if (this._trigger == value)
                    return;

                this._trigger = value;

                this.RaisePropertyChanged("Trigger");
            }
        }

        /// <summary>
        /// Gets or sets the trigger source.
        /// </summary>
        /// <value>
        /// The trigger source.
        /// </value>
        public string TriggerSource
        {
            get { return this._triggerSource; }
            set
            {
                if (this._triggerSource == value)
                    return;

                this._triggerSource = value;

                this.RaisePropertyChanged("TriggerSource");
            }
        }

        /// <summary>
        /// Gets or sets the animation type.
        /// </summary>
        /// <value>The animation type.</value>
        public AnimationCategory AnimationCategory
        {
            get { return this._category; }
            set
            {
                if (this._category == value)
                    return;

                this._category = value;

                this.RaisePropertyChanged("AnimationCategory");
            }
        }

        private string _triggerSource = string.Empty;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationInfoExtension"/> class.
        /// </summary>
        public AnimationInfoExtension()
        {
            Id = NextNewId();
        }

        /// <summary>
        /// Return next new animation id.
        /// </summary>
        /// <returns></returns>
        public static string NextNewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        #region IExtension<IAnimation> Members
        /// <summary>
        /// Called when a new extension is attached.
        /// </summary>
        /// <param name="owner"></param>
        public void Attached(IAnimation owner)
        {
            // ignored.
        }
        /// <summary>
        /// Called when an existing extension is detached.
        /// </summary>
        /// <param name="owner"></param>
        public void Detached(IAnimation owner)
        {
            // ignored.
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
