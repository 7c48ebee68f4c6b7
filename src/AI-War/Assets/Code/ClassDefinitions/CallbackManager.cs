/*
 * Queues callbacks, each with its own parameter, and runs each one once its delay has counted down
 * through TimeStepUpdate.
 */
using System;
using System.Collections.Generic;

public class CallbackManager
{
 class CallbackRecord
 {
  public Action<object> Callback;
  public object Parameter;
  public float DelayRemaining;
 }


 readonly List<CallbackRecord> m_callbacks = new List<CallbackRecord>();

 public void AddCallback(Action<object> callback, object parameter, float delay) => m_callbacks.Add(new CallbackRecord{ Callback = callback, Parameter = parameter, DelayRemaining = delay });

 public void TimeStepUpdate(float deltaTime)
 {
  // The index only advances when the entry is kept. With a delay of 0.5 and steps of 0.3, the
  // remaining delay goes to 0.2 and then to -0.1, and the callback fires on the second step.
  for (var i = 0; i < m_callbacks.Count; )
  {
   var callback = m_callbacks[i];
   callback.DelayRemaining -= deltaTime;
   if (callback.DelayRemaining <= 0)
   {
    callback.Callback(callback.Parameter);
    m_callbacks.RemoveAt(i);
   } else
   {
    i++;
   }
  }
 }
}
