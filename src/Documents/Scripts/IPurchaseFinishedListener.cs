/// <summary>
/// Callback that receives whether a finished purchase succeeded.
/// </summary>
public interface IPurchaseFinishedListener
{
	void OnPurchaseFinished( bool _successful );
}
