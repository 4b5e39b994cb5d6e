using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes;

/// <summary>
/// 文本编辑器位置信息设置器
/// </summary>
/// <param name="shapeSize">形状尺寸</param>
/// <returns></returns>
public delegate TextEditorLocationInfoSetResult TextEditorLocationInfoSetter(Size shapeSize);
