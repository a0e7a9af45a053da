/*
 * The ItemBalance constructor copies name and cost from the serializable record with the same two
 * fields.
 */
using System;

[Serializable]
public class ItemBalanceSerialized
{
	public string name;
	public int cost;
}

public class ItemBalance
{
	public string name;
	public int cost;

	public ItemBalance(ItemBalanceSerialized data)
	{
		name = data.name;
		cost = data.cost;
	}
}
