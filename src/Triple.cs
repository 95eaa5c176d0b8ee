/// <summary>
/// Mutable value holding three items of independent types, set together.
/// </summary>
public struct Triple<TItem1, TItem2, TItem3>
{
	public TItem1 Item1;
	public TItem2 Item2;
	public TItem3 Item3;

	public Triple(TItem1 item1, TItem2 item2, TItem3 item3)
	{
		Item1 = item1;
		Item2 = item2;
		Item3 = item3;
	}
}
