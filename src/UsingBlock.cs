/*
 * Runs an action on Dispose for use with using; clearing it afterward makes a repeated Dispose do
 * nothing.
 */
using System;

public struct UsingBlock : IDisposable
{
	//****************************************
	// Public functions
	//****************************************

	public UsingBlock(Action disposeAction)
	{
		m_disposeAction = disposeAction;
	}

	//****************************************
	// Private data
	//****************************************

	private Action m_disposeAction;

	public void Dispose()
	{
		m_disposeAction?.Invoke();
		m_disposeAction = null;
	}
}
