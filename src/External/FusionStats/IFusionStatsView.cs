/*
 * Contract for a stats view: setup, layout and refresh calls, plus Unity's active state and
 * transform.
 */
using UnityEngine;
using Fusion.StatsInternal;

namespace Fusion.StatsInternal {
	public interface IFusionStatsView
	{
		void Initialize();
		void CalculateLayout();
		void Refresh();
		bool isActiveAndEnabled { get; }
		Transform transform { get; }
	}
}
