/*
 * Subclasses Graphic overriding nothing; its one private method is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyCanvasRenderer : Graphic
{
    void Test()
    {
    }
}
