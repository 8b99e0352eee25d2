/// <summary>
/// None comes first: a ship that has picked up no spread gift holds the default.
/// </summary>
public enum GiftType {
	None,
	Bullet1,
	Bullet2,
	BulletDouble,
	BulletThree
}
