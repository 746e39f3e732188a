/*
 * A mode component that reports itself active only while the injected service layer's Type equals
 * the ServiceLayer chosen in the inspector.
 */
using System;
using TalreLin.AccountServices.ModeComponents;
using TalreLin.Algebra.App;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.App
{
	public class ServiceLayerModeComponent : ModeComponent
	{
		/* DEPENDENCIES */

		[Inject] private IAppContextServiceLayer serviceLayer;

		/* SETUP */

		[SerializeField] private ServiceLayer expectedServiceLayer;

		protected override bool ShouldBeActive()
		{
			return serviceLayer.Type == expectedServiceLayer;
		}
	}
}
