using System.Threading;

public static class SemaphoreExtensions
{
    public static void Wait(this Semaphore semaphore)
    {
        semaphore.WaitOne();
    }

    // Libère sauf si le sémaphore est déjà à son maximum
    public static void TryRelease(this Semaphore semaphore)
    {
        try
        {
            semaphore.Release();
        }
        catch (SemaphoreFullException)
        {
        }
    }
}
