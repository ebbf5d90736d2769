/// <summary>
/// Declares an empty internal class that has no members or behavior.
/// </summary>
internal class ComLib{
}
