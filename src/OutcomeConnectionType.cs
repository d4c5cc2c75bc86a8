/// <summary>
/// The five connection types, one per IOutcomeConnection implementation here.
/// </summary>
public enum OutcomeConnectionType
{
    Immediate,
    Actions_Finished,
    Confirm,
    Cancel,
    Activate_Failed
}
