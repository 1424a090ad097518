namespace garvito.ngp.Common
{
	public enum ChangeAction
	{
		Add,
		Remove,
		Changed,
		// Names 044 uses for the same changes (a binding set, dropped or changed; a camera bound, unbound or updated)
		Modify = Changed, SetConfig = Add, RemoveConfig = Remove, UpdateConfig = Changed,
		Bound = Add, UnBound = Remove, Updated = Changed, Добавлен = Add, Удален = Remove
	}

}
