/*
 * Lists tradeable goods after None; COUNT equals the number of entries before it.
 */
using System;
[Serializable]
public enum ItemType
{
	None,
	Lumber,
	Stone,
	Cloth,
	Rope,
	Iron,
	Tar,
	Coffee,
	Gunpowder,
	Brick,
	Rum,
	Tobacco,
	SaltedMeat,
	Tin,
	Fruit,
	Glass,
	Sugar,
	Steel,
	Jewels,
	Wine,
	Silk,
	COUNT
}
