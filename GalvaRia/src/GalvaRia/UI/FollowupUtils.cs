/*
 * Schedules at most one follow-up per registry value. The value holds a UTC time some days ahead,
 * it is written only when no time is set, and callers compare it with the current time.
 */
using System;

using System.Diagnostics.CodeAnalysis;

namespace GalvaRia.UI
{
	internal static class FollowupUtils
	{

		internal static bool
		CheckTooEarlyToShow(string plannedFollowupKeyName)
		{
			var now = DateTime.UtcNow;
		 	var targetTime = Shared.RegistryUtils.GetCurrentUserDateTime(plannedFollowupKeyName, now);
			return now < targetTime;
		}

		internal static bool
		IsFollowupPlanned(string plannedFollowupKeyName)
		{
			if (!Shared.RegistryUtils.CheckCurrentUserValueSet(plannedFollowupKeyName))
			{
				return false;
			}
			return Shared.RegistryUtils.GetCurrentUserDateTime(plannedFollowupKeyName) > DateTime.MinValue;
		}

		internal static bool
		PlanFollowup(string plannedFollowupKeyName, uint followupDelayDays)
		{
			if (IsFollowupPlanned(plannedFollowupKeyName))
			{
				return false;
			}

			// The delay is added to the current UTC time; for example, 7 gives one week from now.
			// A failed registry write is only logged, and the method still returns true.
			var futureDate = DateTime.UtcNow.AddDays(followupDelayDays);
			if (!Shared.RegistryUtils.SetCurrentUserDateTime(plannedFollowupKeyName, futureDate))
			{
				Shared.Logger.Error($"Setting {plannedFollowupKeyName} to {futureDate} failed");
			}
			return true;
		}
	}
}
