/// <summary>
/// Tags an outcome link with its connection type and a fixed identifier string.
/// </summary>
public interface IOutcomeConnection
{
    OutcomeConnectionType GetConnectionType();
    string Identifier { get; }
}
