using UnityEngine;

namespace Builder
{
	/// <summary>
	/// Cancels a placement: a structure preview is removed, with nothing charged; a cancelled turret
	/// gives the utility its charge back.
	/// </summary>
	class BuildRefund : Build
	{
		public override void OnEnter()
		{
			base.OnEnter();

			if (behaviour.blueprint)
			{
				Object.Destroy(behaviour.blueprint.gameObject);
			}
			else
			{
				base.skillLocator.utility.AddOneStock();
			}
		}
	}
}
