// Stands in for the Kactus app server's service: no database and no fixed data; each answer is
// computed from what the call received, and each call received is printed on one console line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AppServerBridge.ServiceReference;

namespace AppServerHost
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnLgmsiService : IAppServerWcf
    {
        private bool g_logueado;
        private List<string> g_proveedores = new List<string>();

        private static string Texto(object pValor)
        {
            Array larrValor = pValor as Array;
            return larrValor == null ? Convert.ToString(pValor) : string.Join(",", larrValor.Cast<object>().Select(Texto));
        }

        private string Atender(string pStOperacion, params object[] pArgumentos)
        {
            string lStTexto = pStOperacion + "(" + string.Join("; ", pArgumentos.Select(Texto)) + ")";
            Console.WriteLine(lStTexto);
            if (!g_logueado)
            {
                throw new FaultException("La sesion no ha hecho login: " + pStOperacion);
            }
            return lStTexto;
        }

        private string AtenderProveedor(string pStOperacion, string pStProvider, params object[] pArgumentos)
        {
            string lStTexto = Atender(pStOperacion, new object[] { pStProvider }.Concat(pArgumentos).ToArray());
            if (!g_proveedores.Contains(pStProvider))
            {
                g_proveedores.Add(pStProvider);
            }
            return lStTexto;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lStUsuario = Texto(pDataIN[0]);
            Console.WriteLine("ProgramLogin(" + lStUsuario + ")");
            if (string.IsNullOrWhiteSpace(lStUsuario) || string.IsNullOrWhiteSpace(Texto(pDataIN[1])))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave en blanco";
                return 1;
            }
            g_logueado = true;
            pDataOUT = new object[] { pDataIN[0] };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = AtenderProveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            OwnerData = AtenderProveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return OwnerData;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return AtenderProveedor("AS_DataRequest", ProviderName, (object)Data);
        }

        public object AS_GetProviderNames()
        {
            Atender("AS_GetProviderNames");
            return string.Join(",", g_proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = AtenderProveedor("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = AtenderProveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return OwnerData;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = OwnerData = AtenderProveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Atender("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
