// Does the COM client's part, which has no COM here: creates the class that the ProgId
// KBiCarprBD.KBiCarpr names, connects, logs in, calls the app server and closes.
// Run: mono Client.exe HOST PORT USER PASSWORD
using System;
using KBiCarprBD;

class Client
{
    static string Show(object value)
    {
        var items = value as object[];
        return items != null ? string.Join(" | ", items) : Convert.ToString(value);
    }

    static int Main(string[] args)
    {
        var kbi = new KBiCarpr();
        kbi.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int result = kbi.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + result + " " + Show(dataOut) + " " + error);
        if (result == 0)
        {
            Console.WriteLine("BuscarFechaServidor: " + kbi.BuscarFechaServidor());
            kbi.AsignaEmpresa(new object[] { "01" });
            result = kbi.EjecutarSQL(new object[] { "SELECT nombre FROM empleados WHERE cod_empr = @cod_empr", "01" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " " + error);
            int records;
            object parameters = DBNull.Value, ownerData = "";
            object answer = kbi.AS_GetRecords("dspEmpleados", -1, out records, 0, "", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " " + answer);
        }
        kbi.Dispose();
        return result;
    }
}
