/*
 * Window effect choices: a modal effect or a shadow.
 */
using System.Windows;

namespace Sytazo.DordaVan.Helper;

public enum WindowEffectType
{
    Modal,
    Shadow
}
