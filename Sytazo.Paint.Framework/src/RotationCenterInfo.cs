/*
 * Holds a rotation-center visibility that follows the host's default until SetVisible is called,
 * and records whether that call was marked as coming from the user.
 */
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// 旋转中心 视野信息 的实现
    /// </summary>
    internal class RotationCenterInfo : IRotationCenterInfo
    {
        private readonly IDefaultRotationInfoHost defaultHost;
        private bool? isVisible;
        private bool isSetByUser;
        internal RotationCenterInfo([NotNull] IDefaultRotationInfoHost defaultHost)
        {
            this.defaultHost = defaultHost ?? throw new System.ArgumentNullException(nameof(defaultHost));
        }

        /// <summary>
        /// A null field means never set, so the host default is read on each access.
        /// </summary>
        public bool IsVisible => isVisible ?? defaultHost.IsVisibleByDefault;

        public void SetVisible(bool isVisible, bool isSetByUser)
        {
            this.isVisible = isVisible;
            IsSetByUser = isSetByUser;
        }

        internal bool IsSetByUser { get => isSetByUser; private set => isSetByUser = value; }
    }
}
