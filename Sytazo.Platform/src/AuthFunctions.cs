/*
 * Records a feature tier in two independent ways: as an attached property on UI elements and in a
 * static table keyed by string.
 */
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Platform
{
	public static class AuthFunctions
	{
		/// <summary>
		/// Elements with no value set report Free from the metadata default.
		/// </summary>
		public static readonly DependencyProperty AuthLevelProperty = DependencyProperty.RegisterAttached("AuthLevel", typeof(AuthFunctionLevel), typeof(AuthFunctions), new PropertyMetadata(AuthFunctionLevel.Free));

	    public static void SetAuthLevel(DependencyObject element, AuthFunctionLevel value)
		{
			element.SetValue(AuthLevelProperty, value);
		}

	    public static AuthFunctionLevel GetAuthLevel(DependencyObject element)
		{
			return (AuthFunctionLevel) element.GetValue(AuthLevelProperty);
		}


		private static readonly Dictionary<string, AuthFunctionLevel> AuthFunctionLevelDictionary = new Dictionary<string, AuthFunctionLevel>();

		public static void SetLevel(string key, AuthFunctionLevel value)
		{
			AuthFunctionLevelDictionary[key] = value;
		}

		/// <summary>
		/// Keys never set fall back to Free, the same default the attached property uses; SetLevel
		/// replaces the level of a key that was set before.
		/// </summary>
		public static AuthFunctionLevel GetLevel(string key)
		{
			if(AuthFunctionLevelDictionary.ContainsKey(key))
			{
				return AuthFunctionLevelDictionary[key];
			}

			return AuthFunctionLevel.Free;
		}
	}
}
