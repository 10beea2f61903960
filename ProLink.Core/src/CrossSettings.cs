/*
 * Holds one process-wide ISettings that must be assigned before any read. Reading Current while it
 * is null throws the NotImplementedException built below.
 */
using System;

namespace ProLink.Core
{
	public static class CrossSettings
	{

		static ISettings _Current;

		public static ISettings Current
		{
			get
			{
				var ret = _Current;
				if (ret == null)
				{
					throw NotImplementedInReferenceAssembly();
				}
				return ret;
			}
			set
			{
				// Assignment is unchecked, so setting null makes the next read throw again.
				_Current = value;
			}
		}

		internal static Exception NotImplementedInReferenceAssembly()
		{
			return
				new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the Xam.Plugins.Settings NuGet package from your main application project in order to reference the platform-specific implementation.");
		}

	}
}
