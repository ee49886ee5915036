/// <summary>
/// Lets a component report whether it currently accepts controller input.
/// </summary>
interface ITakeControllerInput
{
	bool ControllerInputEnabled { get; }
}
