/*
 * Stores a text fill as a persisted brush and turns it into the runtime FillEffectArgs used by the
 * text effects. Equals converts both stored brushes to WPF brushes and compares them with
 * Converter.AreEquals. The hash is one constant for the type, so any two instances that Equals
 * calls equal still fall into the same bucket.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Document;
using Sytazo.Windows.TextEditorPlus.Utils;
using Brush = Sytazo.Storage.Standard.Brush;

namespace Sytazo.Windows.TextEditorPlus.Storage
{

    /// <summary>
    ///     填充色
    /// </summary>
    [SaveInfoContractAttribute("TextFill", Description = "填充")]
    public class FillEffectSaveInfo : EffectSaveInfo
    {
        /// <summary>
        ///     填充色
        /// </summary>
        [SaveInfoMemberAttribute("FillBrush", Description = "画刷")]
        public Brush FillBrush { get; set; }

        public override bool Equals(Object obj)
        {
            var save = obj as FillEffectSaveInfo;

            if (save == null)
            {
                return false;
            }

            // Both sides go through the explicit conversion to System.Windows.Media.Brush first,
            // so the comparison is made on the converted brushes rather than on the stored
            // objects.
            if (!Converter.AreEquals((System.Windows.Media.Brush)this.FillBrush, (System.Windows.Media.Brush)save.FillBrush))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hash is the same for every instance, not taken from FillBrush, because equality is decided by Converter.AreEquals.
        /// </summary>
        public override int GetHashCode()
        {
            return typeof(FillEffectSaveInfo).GetHashCode();
        }

        public override ITextEffectArgs ToEffectArgs()
        {
            var result = new FillEffectArgs()
            {
                FillBrush = (System.Windows.Media.Brush)this.FillBrush
            };
            return result;
        }
    }
}
