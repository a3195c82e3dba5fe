// why a rewarded video failed to load
public enum AdRequestError
{
	UNKNOWN,
	INTERNAL_ERROR,
	INVALID_REQUEST,
	NETWORK_ERROR,
	NO_FILL
}

public delegate void VideoFailedToLoadHandler(AdRequestError inError);
