using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

/// <summary>
/// Runs the host as the player would: its own process (so the game's statics start fresh), a save
/// file of the test's own, and typed lines. Returns what it printed.
/// </summary>
public static class HostRun
{
	/// <summary>A new save file path; with json, the save starts from that content.</summary>
	public static string NewSave(string json = null)
	{
		string file = Path.Combine(Path.GetTempPath(), "carsave-" + Guid.NewGuid().ToString("N") + ".json");
		if (json != null)
			File.WriteAllText(file, json);
		return file;
	}

	public static string Run(string level, string save, params string[] lines)
	{
		var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" " + level)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		info.Environment["PLAYERPREFS_FILE"] = save;
		using (Process p = Process.Start(info))
		{
			var err = p.StandardError.ReadToEndAsync();
			p.StandardInput.Write(string.Join("\n", lines) + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output + err.Result;
		}
	}

	/// <summary>A saved PlayerPrefs value as text (null when absent).</summary>
	public static string Saved(string save, string key)
	{
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(save)))
		{
			JsonElement v;
			return doc.RootElement.TryGetProperty(key, out v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;
		}
	}
}
