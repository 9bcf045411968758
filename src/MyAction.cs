/// <summary>
/// Callbacks run through Extensions.DoAction.
/// </summary>
public delegate void MyAction();
public delegate void MyAction<T>(T t);
