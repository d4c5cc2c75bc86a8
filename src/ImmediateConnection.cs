/// <summary>
/// Connection reporting type Immediate, identified by the fixed string "Immediate".
/// </summary>
public class ImmediateConnection : IOutcomeConnection
{
    public string Identifier { get { return "Immediate"; } }

    public OutcomeConnectionType GetConnectionType()
    {
        return OutcomeConnectionType.Immediate;
    }
}
