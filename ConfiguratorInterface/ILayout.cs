/*
 * Layout that hands out user-object views by uid and names the current user.
 */
using System;


namespace ConfiguratorInterface
{
    public interface ILayout : IDisposable
	{
		// получение интерфейса к зоны видимости объекта определенного uid
		IUserObject GetUserObject( string uid );

		string CurrentUser { get; }
    }
}
