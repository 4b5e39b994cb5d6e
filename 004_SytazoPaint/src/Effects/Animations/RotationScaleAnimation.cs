using System.Windows;

namespace Sytazo.Paint.Effects.Animations
{
    /// <summary>
    /// 旋转缩放动画。演示动画。
    /// </summary>
    public class RotationScaleAnimation : ComposedAnimation
    {
        private Point _center;
        private AnimationEffect _effect;

        #region Properties
        /// <summary>
        /// Gets or sets the rotation and scale center.
        /// </summary>
        /// <value>
        /// The center.
        /// </value>
        public Point Center
        {
            get { return this._center; }
            set
            {
                this._center = value;
                this.OnPropertyChanged("Center");
            }
        }

        /// <summary>
        /// Gets or sets the animation effect.
        /// </summary>
        /// <value>
        /// The animation effect.
        /// </value>
        public AnimationEffect Effect
        {
            get { return this._effect; }
            set
            {
                if (this._effect == value)
                    return;

                this.ApplyEffect(value);

                this._effect = value;

                this.OnPropertyChanged("Effect");
            }
        }

        /// <summary>
        /// Gets the scale animation.
        /// </summary>
        /// <value>
        /// The scale animation.
        /// </value>
        protected ScaleAnimation ScaleAnimation { get; private set; }

        /// <summary>
        /// Gets the rotation animation.
        /// </summary>
        /// <value>
        /// The rotation animation.
        /// </value>
        protected RotationAnimation RotationAnimation { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RotationScaleAnimation"/> class.
        /// <para>This API supports the analytics infrastructure and is not intended to be used directly from your code.</para>
        /// </summary>
        internal RotationScaleAnimation()
        {
            this.Initialize(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RotationScaleAnimation"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RotationScaleAnimation(UIElement owner)
            : base(owner)
        {
            this.Initialize(owner);
        }
        #endregion

        #region Methods
        #region IAnimation Members
        /// <summary>
        /// Called when animation property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            this.ScaleAnimation.ScaleCenter = this.Center;
            this.RotationAnimation.RotationCenter = this.Center;
        }

        /// <summary>
        /// Gets the animation save information.
        /// <para>This method will return the base save info object after each property was set.</para>
        /// </summary>
        protected override AnimationSaveInfo GetSaveInfoData()
        {
            var saveInfo = base.GetSaveInfoData();

            saveInfo.Center = (Sytazo.Storage.Standard.Point)this.Center;
            saveInfo.Effect = this.Effect;

            return saveInfo;
        }

        /// <summary>
        /// Sets the animation save information.
        /// <para>This method will call base method and set the base information last.</para>
        /// </summary>
        /// <param name="saveInfo">The save information.</param>
        protected override void SetSaveInfoData(AnimationSaveInfo saveInfo)
        {
            this.Center = (Point)saveInfo.Center;

            if (saveInfo.Effect.HasValue)
                this.Effect = saveInfo.Effect.Value;

            base.SetSaveInfoData(saveInfo);
        }
        #endregion

        private void Initialize(UIElement owner)
        {
            #region Create Animations
            this.ScaleAnimation = new ScaleAnimation
            {
                StartScale = new Size(0, 0),
                EndScale = new Size(1, 1),
                Duration = this.Duration,
                ScaleCenter = this.Center,
                AccelerationRatio = this.AccelerationRatio,
                DecelerationRatio = this.DecelerationRatio,
            };

            this.RotationAnimation = new RotationAnimation
            {
                StartAngle = 0,
                EndAngle = 720,
                Duration = this.Duration,
                RotationCenter = this.Center,
                AccelerationRatio = this.AccelerationRatio,
                DecelerationRatio = this.DecelerationRatio,
            };

            this.ApplyEffect(Effect);
            #endregion

            if (owner != null)
            {
                this.ScaleAnimation.Owner = owner;
                this.RotationAnimation.Owner = owner;
            }

            this.Children.Clear(); // very important for we need to remember all the values we need to set.

            this.Children.Add(this.ScaleAnimation);
            this.Children.Add(this.RotationAnimation);
        }

        private void ApplyEffect(AnimationEffect effect)
        {
            if (this.ScaleAnimation == null)
                return;

            switch (effect)
            {
                case AnimationEffect.In:
                    this.ScaleAnimation.StartScale = new Size(0, 0);
                    this.ScaleAnimation.EndScale = new Size(1, 1);
                    break;
                case AnimationEffect.Out:
                    this.ScaleAnimation.StartScale = new Size(1, 1);
                    this.ScaleAnimation.EndScale = new Size(0, 0);
                    break;
            }
        }
        #endregion
    }
}
