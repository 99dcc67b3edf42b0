/*
 * Attribute that carries one integer order, set through its constructor.
 */
using System;

public class ScriptOrder: Attribute
{
    public int order;

    public ScriptOrder( int order )
    {
        this.order = order;
    }
}
