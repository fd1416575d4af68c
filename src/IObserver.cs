namespace Alvimex
{
    //Subscriber側のインターフェース。
    public interface IObserver<T> : ObserverBase
    {
        /// <summary>
        /// Inside namespace Alvimex this name wins over System.IObserver&lt;T&gt;.
        /// </summary>
        void OnTrigger(T eventData);
    }
}
