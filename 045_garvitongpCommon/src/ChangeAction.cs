namespace garvito.ngp.Common
{
	public enum ChangeAction
	{
		Add,
		Remove,
		Changed
	}

}
