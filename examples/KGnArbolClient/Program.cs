// Does what the Delphi caller does through COM: KGnArbolClient.exe HOST PORT USER
namespace KGnArbolClient
{
    using System;
    using KGnArbolBD;
    using Midas;

    public static class Program
    {
        public static void Main(string[] args)
        {
            KGnArbol arbol = new KGnArbol();
            arbol.Set_Appserver(args[0], args[1]);

            object datos;
            string error;
            // The user goes in as the only element of the input array. The remaining calls run
            // only on a result of 0.
            int resultado = arbol.ProgramLogin(new object[] { args[2] }, out datos, out error);
            Console.WriteLine("ProgramLogin: {0} {1}", resultado, error);

            if (resultado == 0)
            {
                Console.WriteLine("BuscarFechaServidor: {0}", arbol.BuscarFechaServidor());

                int registros;
                object parametros = new object[] { "01", "A" };
                object dueno = "";
                // The cast reaches the Midas IAppServer signature, whose Params is a ref object,
                // so the array is passed boxed in an object variable. registros receives the count
                // the server reports.
                object paquete = ((IAppServer)arbol).AS_GetRecords("dspEmpleados", -1, out registros, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref dueno);
                Console.WriteLine("AS_GetRecords: {0} ({1})", paquete, registros);

                object salida;
                string errorSQL;
                int codigo = arbol.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1" }, out salida, out errorSQL);
                // The join casts salida to object[], so this line relies on EjecutarSQL handing
                // back an array.
                Console.WriteLine("EjecutarSQL: {0} {1} {2}", codigo, string.Join(",", (object[])salida), errorSQL);
            }

            // After Dispose the channel is closed, and any further call on arbol fails.
            arbol.Dispose();
        }
    }
}
