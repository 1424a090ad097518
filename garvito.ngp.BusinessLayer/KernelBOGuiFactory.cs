/*
 * Declares callbacks for deferred-change apply errors and for GUI actions.
 */
namespace garvito.ngp.BusinessLayer
{
    public delegate void ApplyingDeferredChangesErrorDelegate(string details);

    public delegate void GuiActionHandler(GuiActionArgs args);
}
