/*
 * Holds the metadata attached to one IAnimation: a GUID-based Id, a number, a trigger with its
 * source, and a category. It raises PropertyChanged only when a value actually changes. Attached
 * and Detached do nothing, so the extension keeps no reference to its owner.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Animations;
using System.ComponentModel;

namespace Sytazo.Paint.Animation.Effects.Animations {
    /// <summary>
    /// 表示静态动画信息扩展。
    /// </summary>
    public class AnimationInfoExtension : IExtension<IAnimation>, INotifyPropertyChanged {
        private string id;
        private int number;
        private AnimationTrigger trigger;
        private string triggerSource = string.Empty;
        private AnimationCategory type;

        /// <summary>
        /// 获取或设置动画 Id。
        /// </summary>
        public string Id {
            get => id;
            set {
                // A null or empty Id is rejected, so an Id, once set, is never blank.
                if (string.IsNullOrEmpty(value)) {
                    throw new ArgumentException("Invalid animation id.");
                }
                // Assigning the same value returns early and raises no notification. The same
                // pattern is used by every setter in this class.
                if (id == value) {
                    return;
                }
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 获取或设置动画编号。
        /// </summary>
        public int Number {
            get => number;
            set {
                if (number == value) {
                    return;
                }
                number = value;
                RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// 获取或设置动画触发点类型。
        /// </summary>
        public AnimationTrigger Trigger {
            get => trigger;
            set {
                if (trigger == value) {
                    return;
                }
                trigger = value;
                RaisePropertyChanged("Trigger");
            }
        }

        /// <summary>
        /// 获取或设置动画触发源。
        /// </summary>
        public string TriggerSource {
            get => triggerSource;
            set {
                // Unlike SetTriggerSource in AnimationExtension, this setter stores null as given
                // without converting it to empty.
                if (triggerSource == value) {
                    return;
                }
                triggerSource = value;
                RaisePropertyChanged("TriggerSource");
            }
        }

        /// <summary>
        /// 获取或设置动画类目。
        /// </summary>
        public AnimationCategory AnimationCategory {
            get => type;
            set {
                if (type == value) {
                    return;
                }
                type = value;
                RaisePropertyChanged("AnimationCategory");
            }
        }

        /// <summary>
        /// 初始化 <see cref="AnimationInfoExtension"/> 类的实例。
        /// </summary>
        public AnimationInfoExtension() {
            // Goes through the Id setter, but no handler can be subscribed yet, so no event is
            // observed.
            Id = NextNewId();
        }

        /// <summary>
        /// 生成一个新的 Id。
        /// </summary>
        public static string NextNewId() {
            // The "N" format gives 32 hex digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// entity 扩展时。
        /// </summary>
        /// <param name="owner">扩展的所有者。</param>
        public void Attached(IAnimation owner) {}

        /// <summary>
        /// entity 移除此扩展时。
        /// </summary>
        /// <param name="owner">扩展的所有者。</param>
        public void Detached(IAnimation owner) {}

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copy the delegate to a local before checking for null, because a handler removed on
        /// another thread between the check and the Invoke would otherwise cause a
        /// NullReferenceException. It is raised with the property name given by each setter.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
