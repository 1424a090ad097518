/*
 * A disposable online searcher and service component. It exposes object lists, raises
 * ListedObjectDetectedEvent, and returns the image for a listed object.
 */
using System;
using System.Collections.Generic;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace garvito.ngp.BusinessLayer
{
	public interface IRecognizerExternal : IOnlineSearcher, IServiceComponent, IDisposable
	{
		IEnumerable<SObjectList> GetObjectLists { get; }

		event EventHandler<DetectorEventArgs> ListedObjectDetectedEvent;

		/// <summary>
		/// Identifies the object by two strings: the list id and the object id within that list.
		/// </summary>
		byte[] GetListedObjectImage(string listId, string objectId);
	}
}
