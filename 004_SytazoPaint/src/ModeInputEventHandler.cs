/*
 * Handler signature for mode input events such as down, move, hover and up.
 */
namespace Sytazo.Paint
{
    public delegate void ModeInputEventHandler(object sender, ModeInputEventArgs e);
}
