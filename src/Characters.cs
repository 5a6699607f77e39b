/// <summary>
/// The characters whose dead body the football field shows, as PlayerController.CharacterType ids.
/// McHammer and Harry both get the Scottish body.
/// </summary>
public enum Characters
{
	Bob = Cnst.CHARACTER_BOB,
	McHammer = Cnst.CHARACTER_SCOTSMAN,
	Harry = Cnst.CHARACTER_GORE,
	Santa = Cnst.CHARACTER_SANTA
}
