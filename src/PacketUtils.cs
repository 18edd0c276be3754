/// <summary>
/// Declares an empty public class with no members.
/// </summary>
public class PacketUtils
{
}
