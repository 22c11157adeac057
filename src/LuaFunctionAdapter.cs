/*
 * Calls an XLua function after unwrapping its arguments into XLua values, then wraps the results
 * back. A null result stays null.
 */
using XLua;

public class LuaFunctionAdapter : ILuaFunction
{
    public LuaFunction m_pFunction;
    public LuaFunctionAdapter(LuaFunction func)
    {
        m_pFunction = func;
    }

    public object[] Call(params object[] args)
    {
        // The caller's args array is overwritten in place.
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = AdapterHelper.UnWrap(args[i]);
        }
        object[] outValue = m_pFunction.Call(args);
        if (outValue == null)
        {
            return null;
        }
        for (int i = 0; i < outValue.Length; i++)
        {
            outValue[i] = AdapterHelper.Wrap(outValue[i]);
        }
        return outValue;
    }

    public void Dispose()
    {
        m_pFunction.Dispose();
    }
}
