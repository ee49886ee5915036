/// <summary>
/// Serialize and deserialize hooks; distinct from System.Runtime.Serialization.ISerializable
/// despite the same name.
/// </summary>
public interface ISerializable
{
    void OnSerialize();
    void OnDeserialize();
}
