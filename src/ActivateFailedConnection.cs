/// <summary>
/// Connection reporting type Activate_Failed, identified by the fixed string "Activate Failed".
/// </summary>
public class ActivateFailedConnection : IOutcomeConnection
{
    public string Identifier { get { return "Activate Failed"; } }

    public OutcomeConnectionType GetConnectionType()
    {
        return OutcomeConnectionType.Activate_Failed;
    }
}
