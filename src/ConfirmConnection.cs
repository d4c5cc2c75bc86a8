/// <summary>
/// Connection reporting type Confirm, identified by the fixed string "Confirm".
/// </summary>
public class ConfirmConnection : IOutcomeConnection
{
    public string Identifier { get { return "Confirm"; } }

    public OutcomeConnectionType GetConnectionType()
    {
        return OutcomeConnectionType.Confirm;
    }
}
