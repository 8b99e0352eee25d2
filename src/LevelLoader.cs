using UnityEngine;
using System;
using JsonFx.Json;

public class LevelLoader : MonoBehaviour {

	/// <summary>
	/// Parsers the data from text file.
	/// </summary>
	/// <returns>The data from text file.</returns>
	/// <param name="from_file_txt">From_file_txt.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T ParserDataFromTxtFile<T>(String from_file_txt)
	{
        // The path is relative to a Resources folder and has no extension; if no asset is found,
        // txtFile is null and reading its text throws.
        TextAsset txtFile = Resources.Load(from_file_txt, typeof(TextAsset)) as TextAsset;
        return JsonReader.Deserialize<T>(txtFile.text);
	}

	public static string ExportDataString<T> (T inputDataObj) {
		return JsonWriter.Serialize (inputDataObj);
    }

    /// <summary>
    /// Same as the file loader, but the JSON comes straight from the string given.
    /// </summary>
    public static T ParserDataFromJsonString<T>(String json)
    {
        return JsonReader.Deserialize<T>(json);
    }
}
