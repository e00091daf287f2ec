/*
 * Base class whose Initialize marks a component as initialized through _isInit.
 */
using UnityEngine;

public class AutoInitMonoBehaviour : MonoBehaviour 
{
	protected bool _isInit;

	public virtual void Initialize()
	{
		_isInit = true;
	}
}
