/// <summary>
/// Connection reporting type Actions_Finished, identified by the fixed string "Actions Finished".
/// </summary>
public class ActionsFinishedConnection : IOutcomeConnection
{
    public string Identifier { get { return "Actions Finished"; } }

    public OutcomeConnectionType GetConnectionType()
    {
        return OutcomeConnectionType.Actions_Finished;
    }
}
