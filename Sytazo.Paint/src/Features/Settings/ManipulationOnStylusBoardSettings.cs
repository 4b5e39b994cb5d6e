/*
 * Holds a predicate that decides from the slide, the input element and the stylus-down event
 * arguments whether manipulation may start.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using System;
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Features.Settings {
    public class ManipulationOnStylusBoardSettings : BoardSettings {
        public Func<Slide, IInputElement, StylusDownEventArgs, bool> CanManipulationFunc {
            get => _canManipulationFunc;
            set => _canManipulationFunc = value;
        }

        /// <summary>
        /// The default predicate allows manipulation in every case.
        /// </summary>
        private Func<Slide, IInputElement, StylusDownEventArgs, bool> _canManipulationFunc = (_, _, _) => true;
    }
}
