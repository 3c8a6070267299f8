/// <summary>
/// A value that the save signals carry (SaveValue, LoadValue, RegisterValue); the Cola values
/// keep it by their guid.
/// </summary>
public interface IValue
{
}
