// Stand-in for the maker's Zenlelio.WELVIREL.PiWeb.Common library: only the members this project calls.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Zenlelio.WELVIREL.PiWeb.Common.Localization
{
	/// <summary>
	/// Reads the localized strings of a class from the resources named like it (a .resx beside the
	/// class), and embedded resource streams.
	/// </summary>
	public static class ResourceHelper
	{
		#region Fields

		private static readonly ConcurrentDictionary<Type, ResourceManager> ResourceManagers = new ConcurrentDictionary<Type, ResourceManager>();

		#endregion

		#region Public

		public static string Get<T>( string key )
		{
			if( key == null )
			{
				throw new ArgumentNullException( nameof(key) );
			}

			Type type = typeof(T);
			ResourceManager resourceManager = ResourceManagers.GetOrAdd( type, t => new ResourceManager( t.FullName, t.Assembly ) );
			string value;
			try
			{
				value = resourceManager.GetString( key, CultureInfo.CurrentUICulture );
			}
			catch( MissingManifestResourceException ex )
			{
				throw new InvalidOperationException( $"There are no resources '{type.FullName}' in {type.Assembly.GetName().Name}.", ex );
			}

			return value ?? throw new InvalidOperationException( $"The resources '{type.FullName}' have no string '{key}'." );
		}

		public static string Format<T>( string key, params object[] args )
		{
			return string.Format( CultureInfo.CurrentCulture, Get<T>( key ), args );
		}

		public static Stream GetEmbeddedResourceStream( Assembly assembly, string resourceName )
		{
			if( assembly == null )
			{
				throw new ArgumentNullException( nameof(assembly) );
			}
			if( resourceName == null )
			{
				throw new ArgumentNullException( nameof(resourceName) );
			}

			return assembly.GetManifestResourceStream( resourceName )
				?? throw new InvalidOperationException( $"{assembly.GetName().Name} has no embedded resource '{resourceName}'." );
		}

		#endregion
	}
}
