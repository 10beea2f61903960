namespace ProLink.Core
{
	using System;

	/// <summary>
	/// Interface for Settings
	/// </summary>
	public interface ISettings
	{
		/// <summary>
		/// Reads the value.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <typeparam name="T">Generic type param</typeparam>
		/// <returns>T </returns>
		T ReadValue<T>(string key, T defaultValue = default(T));

		/// <summary>
		/// Add or update the value.
		/// </summary>
		/// <param name="key">Key</param>
		/// <param name="value">Value</param>
		/// <typeparam name="T">Type</typeparam>
		/// <returns>bool true if successfull</returns>
		bool WriteValue<T>(string key, T value);
	}
}
