/*
 * Immutable snapshot of one tablet's Id, name, product Id and type.
 */
using System.Windows.Input;

namespace Sytazo.Paint.Inks.Hardware;

public class InputDeviceInfo
{
	private readonly int m_Id;
	private readonly string m_Name;
	private readonly string m_ProductId;
	private readonly TabletDeviceType m_Type;

	/// <summary>
	/// Leaves Name null, which IsEmrEnable filters out before matching.
	/// </summary>
	public InputDeviceInfo() { }

	public InputDeviceInfo(int id, string name, string productId, TabletDeviceType type)
	{
		m_Id = id;
		m_Name = name;
		m_ProductId = productId;
		m_Type = type;
	}

	public int Id => m_Id;

	public string Name => m_Name;

	public string ProductId => m_ProductId;

	public TabletDeviceType Type => m_Type;

}
