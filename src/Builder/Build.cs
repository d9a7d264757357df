using EntityStates;

namespace Builder
{
	/// <summary>
	/// The end of a placement that BuildTurret, BuildStructure and BuildRefund share: each does its
	/// work on enter, then the machine returns to main.
	/// </summary>
	class Build : BaseBuilderState
	{
		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (base.isAuthority)
			{
				this.outer.SetNextStateToMain();
			}
		}
	}
}
