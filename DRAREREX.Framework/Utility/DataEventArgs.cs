using System;

namespace DRAREREX.Framework.Utility
{
    /// <summary>Event data that carries one value.</summary>
    public class DataEventArgs<T> : EventArgs
    {
        public T Data { get; }

        public DataEventArgs(T data)
        {
            Data = data;
        }
    }

    public delegate void DataEventHandler<T>(object sender, DataEventArgs<T> e);

    /// <summary>Raising an event whose handler may be null.</summary>
    public static class CallHelper
    {
        public static void Call(this EventHandler handler, object sender)
        {
            handler?.Invoke(sender, EventArgs.Empty);
        }

        public static void Call<T>(this DataEventHandler<T> handler, object sender, T data)
        {
            handler?.Invoke(sender, new DataEventArgs<T>(data));
        }
    }
}
