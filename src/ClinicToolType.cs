/// <summary>
/// Values are implicit, from None = 0 to Bug = 9. Inserting a tool shifts every later value.
/// </summary>
public enum ClinicToolType
{
	None,
	Thermometer, // 测温
	Echometer,
	Medicine,
	Spray,
	Clip,
	Injection,	// 注射
	Xray,	// X光
	Plast,	// 绷带
	Bug,
}
