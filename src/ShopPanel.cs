/*
 * Base shop panel whose virtual hooks do nothing until a subclass overrides them.
 */
using UnityEngine;

public class ShopPanel : MonoBehaviour
{
    protected bool initialized;

    public virtual void Initialize()
    {}
    public virtual void OnOpen()
    {}
    public virtual void OnClose()
    {}
	public virtual void Select(int index)
	{}

}
