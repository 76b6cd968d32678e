// Plain stand-in for the Kactus application server: hosts KGnArbolService until Enter is pressed or the process is killed.
namespace KGnArbolServer
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            int puerto = int.Parse(args[0]);
            using (ServiceHost host = KGnArbolService.Abrir(puerto))
            {
                Console.WriteLine("KGnArbolServer escuchando en net.tcp://localhost:{0}/KGnArbolWCF", puerto);
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
