/// <summary>
/// Connection reporting type Cancel, identified by the fixed string "Cancel".
/// </summary>
public class CancelConnection : IOutcomeConnection
{
    public string Identifier { get { return "Cancel"; } }

    public OutcomeConnectionType GetConnectionType()
    {
        return OutcomeConnectionType.Cancel;
    }
}
