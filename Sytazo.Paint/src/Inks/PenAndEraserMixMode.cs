/*
 * Mixes free pen, magic pen and eraser in one mode by routing each input to one of three child
 * modes. On device down, a touch or pen goes to the eraser when the eraser gesture check says so,
 * otherwise to the magic pen when an ink type is set, otherwise to the soft pen, and its id is
 * stored in the matching set. Later moves and ups follow that set, and the up removes the id.
 * Keyboard input skips the gesture check and picks magic or soft pen from the current ink type at
 * every event. OnSwitchOn must run first, since it loads the settings and hands the slide and hit
 * testing to the children.
 */
using System;
using System.Windows.Controls;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using System.Collections.Generic;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public class PenAndEraserMixMode : WritingPenMode
    {
        private readonly SoftPenInputFromBoardWritingModeForMixMode softPenMode;
        private readonly ModeControllerOperationProxy softPenModeOperationProxy;

        private readonly MagicPenMode magicMode;
        private readonly ModeControllerOperationProxy magicModeOperationProxy;

        private readonly EraserMode eraserMode;
        private readonly ModeControllerOperationProxy eraserModeOperationProxy;

        /// <summary>
        /// Ids of inputs that went down as eraser, soft pen and magic pen. Each down adds its id to
        /// one of them, the matching up removes it, and OnSwitchOff clears all three.
        /// </summary>
        private readonly HashSet<int> currentEraserMode = new HashSet<int>();
        private readonly HashSet<int> currentWriteMode = new HashSet<int>();
        private readonly HashSet<int> currentMagicMode = new HashSet<int>();

        /// <summary>
        /// Both stay null until OnSwitchOn loads them from the board; GetIsMagicMode and every
        /// non-keyboard down read them.
        /// </summary>
        private InkBoardSettings stateSettings;
        private EraserGestureSettings eraserGestureSettings;

        public PenAndEraserMixMode() : base(
            new ModeSettings { IsElementInteractionEnabled = false, IsTouchCursorVisible = false })
        {
            // 设置子模式
            softPenMode = new SoftPenInputFromBoardWritingModeForMixMode();
            // Each child is driven through its own proxy, which OnSwitchOn uses to give it the
            // current slide and hit test controller.
            softPenModeOperationProxy = new ModeControllerOperationProxy(softPenMode);

            magicMode = new MagicPenMode();
            magicModeOperationProxy = new ModeControllerOperationProxy(magicMode);

            eraserMode = new EraserMode();
            eraserModeOperationProxy = new ModeControllerOperationProxy(eraserMode);
        }

        public bool GetIsMagicMode()
        {
            // Any ink type other than None counts as magic pen.
            return stateSettings.InkType != InkType.None;
        }

        #region Event Handlers

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // NOTE: 解除面板上图元的选中状态，与 Select Mode 的操作保持一致
            CurrentSlide.Unselect();

            // 如果是键盘，不走屏蔽、橡皮擦更换笔的判断
            if (e.Type == DeviceType.KeyBoard)
            {
                if (GetIsMagicMode())
                {
                    magicMode.RaiseDeviceDown(e);
                }
                else
                {
                    softPenMode.RaiseDeviceDown(e);
                }
            }
            else
            {
                // 大拇指不使用橡皮擦模式
                var isHandWriting = eraserGestureSettings.OnIsEraserGestureByInputArgs?.Invoke(e, CurrentSlide);
                // 如果当前是橡皮擦模式
                if (isHandWriting != null && isHandWriting.Value)
                {
                    // A null gesture result, as when no gesture delegate is set, counts as not
                    // eraser. The id is recorded in finally, so even if the eraser throws on down,
                    // later moves and the up still reach the eraser and the up clears the id.
                    DoWithFinally(() => // 做橡皮笔逻辑
                        {
                            eraserMode.RaiseDeviceDown(e);
                        }, () => // 记录当前橡皮笔id
                        {
                            currentEraserMode.Add(e.Id);
                        });
                }
                // 非橡皮擦模式
                else
                {
                    // 如果是魔法模式
                    if (GetIsMagicMode())
                    {
                        DoWithFinally(() => // 做魔法笔逻辑
                            {
                                magicMode.RaiseDeviceDown(e);
                            }, () => // 记录魔法笔触控点的id
                            {
                                currentMagicMode.Add(e.Id);
                            });
                    }
                    else // 记录非魔法笔触控点的id
                    {
                        DoWithFinally(() => // 做非魔法笔逻辑
                            {
                                softPenMode.RaiseDeviceDown(e);
                            }, () => // 记录非魔法笔触控点的id
                            {
                                currentWriteMode.Add(e.Id);
                            });
                    }
                }
            }

            // Base handling runs after the child, for every device type.
            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            // 如果是键盘，不走屏蔽、橡皮擦更换笔的判断
            if (e.Type == DeviceType.KeyBoard)
            {
                // For the keyboard the child is chosen from the ink type at each event, not from
                // the choice made at down.
                if (GetIsMagicMode())
                {
                    magicMode.RaiseDeviceMove(e);
                }
                else
                {
                    softPenMode.RaiseDeviceMove(e);
                }
            }
            else if (currentEraserMode.Contains(e.Id))
            {
                // Sets are tested in the order eraser, soft pen, magic pen. An id in none of them,
                // such as one that went down before the mode was switched on, reaches only the
                // base.
                eraserMode.RaiseDeviceMove(e);
            }
            else if (currentWriteMode.Contains(e.Id))
            {
                softPenMode.RaiseDeviceMove(e);
            }
            else if (currentMagicMode.Contains(e.Id))
            {
                magicMode.RaiseDeviceMove(e);
            }

            base.OnDeviceMove(e);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            // 如果是键盘，不走屏蔽、橡皮擦更换笔的判断
            if (e.Type == DeviceType.KeyBoard)
            {
                if (GetIsMagicMode())
                {
                    magicMode.RaiseDeviceUp(e);
                }
                else
                {
                    softPenMode.RaiseDeviceUp(e);
                }
            }
            else if (currentEraserMode.Contains(e.Id))
            {
                // The id is removed in finally, so a child that throws on up does not leave the id
                // routing later moves for a reused id.
                DoWithFinally(() => // 做橡皮笔逻辑
                    {
                        eraserMode.RaiseDeviceUp(e);
                    }, () => // 移除当前橡皮笔id
                    {
                        currentEraserMode.Remove(e.Id);
                    });
            }
            else if (currentWriteMode.Contains(e.Id))
            {
                DoWithFinally(() => // 做自由笔逻辑
                    {
                        softPenMode.RaiseDeviceUp(e);
                    }, () => // 移除自由笔触控点id
                    {
                        currentWriteMode.Remove(e.Id);
                    });
            }
            else if (currentMagicMode.Contains(e.Id))
            {
                DoWithFinally(() => // 做魔法笔逻辑
                    {
                        magicMode.RaiseDeviceUp(e);
                    }, () => // 移除魔法笔触控点的id
                    {
                        currentMagicMode.Remove(e.Id);
                    });
            }

            base.OnDeviceUp(e);
        }

        protected override void OnSwitchOn()
        {
            // Children are set up only after the base switch-on and after the settings are loaded;
            // each gets the slide and hit test controller before its own SwitchOn.
            base.OnSwitchOn();
            stateSettings = GetBoard().GetSettings<InkBoardSettings>();
            eraserGestureSettings = GetBoard().GetSettings<EraserGestureSettings>();

            // softpen
            softPenModeOperationProxy.SetCurrentSlide(CurrentSlide);
            softPenModeOperationProxy.SetHitTestController(HitTestController);
            softPenMode.SwitchOn();

            // eraser
            eraserModeOperationProxy.SetCurrentSlide(CurrentSlide);
            eraserModeOperationProxy.SetHitTestController(HitTestController);
            eraserMode.SwitchOn();

            // magic pen
            magicModeOperationProxy.SetCurrentSlide(CurrentSlide);
            magicModeOperationProxy.SetHitTestController(HitTestController);
            magicMode.SwitchOn();
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            softPenMode.SwitchOff();
            eraserMode.SwitchOff();
            magicMode.SwitchOff();
            // Ids are dropped here, so inputs still down at switch-off get no up routed to any
            // child once the mode is switched on again.
            currentEraserMode.Clear();
            currentWriteMode.Clear();
            currentMagicMode.Clear();
        }
        #endregion

        #region Helper Method

        /// <summary>
        /// Runs action, then finallyAction even if action throws; the exception still propagates
        /// after the bookkeeping.
        /// </summary>
        private void DoWithFinally(Action action, Action finallyAction)
        {
            try
            {
                action.Invoke();
            }
            finally
            {
                finallyAction.Invoke();
            }
        }
        #endregion
    }
}
