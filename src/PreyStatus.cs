// prey _status values: normal, fast and fastest speed
public enum PreyStatus
{
	WANDERING = 0,
	RUNNING = 1,
	SCREAMING = 2
}
