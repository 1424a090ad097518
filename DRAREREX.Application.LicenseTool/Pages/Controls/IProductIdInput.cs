/*
 * Internal contract for a control that reports whether a product id was entered and what it is.
 */
namespace DRAREREX.Application.LicenseTool.Pages.Controls
{
	interface IProductIdInput
	{
		bool ProductIdExists { get; }

		string ProductId { get; }
	}
}
