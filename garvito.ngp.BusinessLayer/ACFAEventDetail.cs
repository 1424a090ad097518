/*
 * Holds one named event detail, with display text and a data string, plus the site and dispose
 * members of a component.
 */
using System.ComponentModel;

namespace garvito.ngp.BusinessLayer
{
    public class ACFAEventDetail : INamedComponent
    {
        public string Name { set; get; }
        public string DisplayName { set; get; }
        public string Data { set; get; }
        public ISite Site { get; set; }
        public event System.EventHandler Disposed;
        public void Dispose() { }
    }
}
