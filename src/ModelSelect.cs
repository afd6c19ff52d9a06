/*
 * Holds the chosen operation mode and returns it to listener callers.
 */
using VallezaFramework;

public enum OperationModel
{
    Offline,
    InKind
}

public class ModelSelect : BaseWindow
{
    public OperationModel operationModel;

    [AddListenerEvent]
    private OperationModel GetOperationModel()
    {
        return operationModel;
    }
}
