/*
 * Picks a hardware-accelerated ink for a slide from a static list of rules, each holding an
 * availability check, a factory and a priority. GetHardwareAccelaratedInk sorts that shared list
 * by descending priority in place. It then runs the checks in order and returns the factory result
 * of the first rule that passes, or null when none passes. Add appends rules to the same list, and
 * the sort on the next lookup gives them their place. The list starts with one rule at priority
 * 100 that applies when EMR.McuUtil.FindMcu returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Ink.HardwareAccelaratedInks
{
    public static class HardwareAccelaratedInkProvider
    {
        /// <summary>
        /// Shared by every caller. Sort reorders it and Add grows it, so its order is only
        /// meaningful right after a sort.
        /// </summary>
        private static readonly List<HardwareAccelaratedInkRule> AvailableHardwareAccelaratedInkRuleList
            = new List<HardwareAccelaratedInkRule>
            {
                new HardwareAccelaratedInkRule(()=>EMR.McuUtil.FindMcu(), 
                    slide => new McuHardwareAccelaratedInk{CurrentSlide=slide},
                    priority:100),
            };

        private static List<HardwareAccelaratedInkRule> HardwareAccelaratedInkRuleList =>
            AvailableHardwareAccelaratedInkRuleList;

        /// <summary>
        /// 获取可用的<see cref="IHardwareAccelaratedInk"/>
        /// </summary>
        [CanBeNull]
        public static IHardwareAccelaratedInk GetHardwareAccelaratedInk(Slide currentSlide)
        {
            // Negating the comparison gives descending order, so priority 100 is tried before 50.
            // List.Sort is unstable, so rules with equal priority may swap places between calls.
            HardwareAccelaratedInkRuleList.Sort((a, b) => -1 * a.Priority.CompareTo(b.Priority));
            // ReSharper disable PossibleMultipleEnumeration
            return HardwareAccelaratedInkRuleList
                .Where(hardwareAccelaratedInkRule => hardwareAccelaratedInkRule.CanUse())
                .Select(hardwareAccelaratedInkRule => hardwareAccelaratedInkRule.GetHardwareAccelaratedInk(currentSlide))
                .FirstOrDefault();
            // ReSharper restore PossibleMultipleEnumeration
        }

        /// <summary>
        /// A new rule takes effect on the next lookup, which sorts it into priority order. A rule
        /// added twice is kept twice.
        /// </summary>
        public static void Add([NotNull] HardwareAccelaratedInkRule hardwareAccelaratedInkRule)
        {
            if (hardwareAccelaratedInkRule == null) throw new ArgumentNullException(nameof(hardwareAccelaratedInkRule));
            HardwareAccelaratedInkRuleList.Add(hardwareAccelaratedInkRule);
        }
    }

    /// <summary>
    /// 获取<see cref="IHardwareAccelaratedInk"/>的规则
    /// </summary>
    public class HardwareAccelaratedInkRule
    {
        /// <summary>
        /// Both delegates are required. Priority can be any int, and a higher value is tried first.
        /// </summary>
        public HardwareAccelaratedInkRule([NotNull] Func<bool> canUse,
            [NotNull] Func<Slide, IHardwareAccelaratedInk> getHardwareAccelaratedInk,
            int priority)
        {
            CanUse = canUse ?? throw new ArgumentNullException(nameof(canUse));
            GetHardwareAccelaratedInk = getHardwareAccelaratedInk ?? throw new ArgumentNullException(nameof(getHardwareAccelaratedInk));
            Priority = priority;
        }

        /// <summary>
        /// 优先级
        /// </summary>
        public int Priority { get; }
        
        /// <summary>
        /// 是否可以提供
        /// </summary>
        public Func<bool> CanUse { get; }

        /// <summary>
        /// 获取 <see cref="IHardwareAccelaratedInk"/>
        /// </summary>
        public Func<Slide, IHardwareAccelaratedInk> GetHardwareAccelaratedInk
        { get; }
    }
}
