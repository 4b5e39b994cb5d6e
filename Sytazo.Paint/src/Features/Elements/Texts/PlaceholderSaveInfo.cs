/*
 * Saved record of a placeholder's type and its rectangle, X, Y, Width and Height. Each member is
 * tagged with the name it is stored under. The properties only pass values through, with no
 * validation or conversion.
 */
namespace Sytazo.Paint.Features.Elements.Texts;

using Sytazo.Paint.Framework;
using Sytazo.Storage;

[SaveInfoContract("Placeholder", Description = "页面占位符")]
public class PlaceholderSaveInfo : SaveInfo
{
    private PlaceholderType _type;
    private double _x;
    private double _y;
    private double _width;
    private double _height;

    [SaveInfoMember("Type")]
    public PlaceholderType Type
    {
        get { return this._type; }
        set { this._type = value; }
    }

    [SaveInfoMember("X")]
    public double X
    {
        get { return this._x; }
        set { this._x = value; }
    }

    [SaveInfoMember("Y")]
    public double Y
    {
        get { return this._y; }
        set { this._y = value; }
    }

    [SaveInfoMember("Width")]
    public double Width
    {
        get { return this._width; }
        set { this._width = value; }
    }

    [SaveInfoMember("Height")]
    public double Height
    {
        get { return this._height; }
        set { this._height = value; }
    }
}
