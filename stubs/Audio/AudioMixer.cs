// Stand-in for UnityEngine.Audio (audio module): AudioMixer keeps its exposed parameters, AudioMixerGroup names an output; nothing is heard.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : ScriptableObject
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
	}
}
