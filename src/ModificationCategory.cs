/// <summary>
/// Names two kinds of modification, ACTION and UPDATE, with no other members.
/// </summary>
public enum ModificationCategory
{
    ACTION,
    UPDATE
}
