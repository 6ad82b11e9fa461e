/*
 * States of a store transaction: purchased, restored or failed.
 */
namespace Cynora.IAP
{
	public enum IAPTransactionState
	{
		Purchased,
		Restored,
		Failed
	}
}
