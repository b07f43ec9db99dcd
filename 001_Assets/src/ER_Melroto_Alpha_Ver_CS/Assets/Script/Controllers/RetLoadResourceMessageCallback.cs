// Called when a batch of resources (e.g. the walls' materials of a theme) has finished loading.
public delegate void RetLoadResourceMessageCallback();
