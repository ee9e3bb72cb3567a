namespace Xt.Events
{
    /// <summary>
    /// Represents the method that handles the completion of an update check.
    /// </summary>
    public delegate void CheckCompletedEventHandler(object sender, CheckCompletedEventArgs e);

    /// <summary>
    /// Represents the method that handles the completion of a connect operation.
    /// </summary>
    public delegate void ConnectCompletedEventHandler(object sender, ConnectCompletedEventArgs e);

    /// <summary>
    /// Represents the method that handles the completion of a data transfer.
    /// </summary>
    public delegate void TransferCompletedEventHandler(object sender, TransferCompletedEventArgs e);
}
