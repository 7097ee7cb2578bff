/// <summary>
/// The analytics logger under the name that InitScene, GameManager and TiaozhanCanvas look for;
/// every event is TiantiScript's.
/// </summary>
public class UmengManager : TiantiScript
{
}
