/// <summary>
/// Serializable record holding a helpful item's name, HelpfulType, price, float value and Max.
/// </summary>
[System.Serializable]
public struct HelpfulItem
{
	public string Name;
	public HelpfulType Type;
	public int Price;
	public float Value;
	public int Max;
}
