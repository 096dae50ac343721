using AlriTra;
using System.Threading;

namespace AlriTraInit
{
  public static class AlriTraInit
  {
    /// <summary>
    /// The mediator instance, set once the background initialization has finished.
    /// </summary>
    private static AlriTra.MediatorMW mMediator;

    /// <summary>
    /// Starts initializing the mediator on a background thread.
    /// </summary>
    public static void StartMeUp()
    {
      // The thread is a foreground thread, so a slow initialization keeps the process alive until
      // it finishes.
      Thread newThread = new Thread(new ThreadStart(InitMediator));
      newThread.Name   = "AlriTra Mediator Thread";
      newThread.Start();
    }


    private static void InitMediator()
    {      
      // The field stays null until GetMediator returns, which is what GetGUIAgent waits on.
      mMediator = AlriTra.MediatorMW.GetMediator();
    }

    /// <summary>
    /// Waits until the mediator has been initialized and returns its GUI agent.
    /// </summary>
    /// <returns>The mediator's GUI agent.</returns>
    public static IGUIAgent GetGUIAgent()
    {
      // Polls every 200 ms with no timeout, so this blocks forever if StartMeUp was never called
      // or GetMediator never returns. The field is not volatile, so visibility of the write to
      // this thread is not guaranteed.
      while(mMediator==null)
      {
        Thread.Sleep(200);
      }

      return mMediator.MyGUIAgent;
    }


  }
}
