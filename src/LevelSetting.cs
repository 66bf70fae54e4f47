/*
 * Two race modes, time trial or best lap, marked Serializable so they can be serialized.
 */
using System;
[Serializable]
public enum LevelSetting {
	TimeTrial,
	BestLap
}
