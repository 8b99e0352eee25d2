/// <summary>
/// Shot patterns an enemy bullet can take; Scenes builds one for each.
/// </summary>
public enum BulletType {
	Single,
	Rotate360,
	Multi
}
