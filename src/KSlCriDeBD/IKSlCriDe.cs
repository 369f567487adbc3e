/*
 * COM contract, registered under a fixed GUID, that KSlCriDe implements by forwarding each member
 * to a remote service. Set_Appserver must be called before the other members, since it creates the
 * channel they all use.
 */
using System;
using Midas;
using System.Runtime.InteropServices;

namespace KSlCriDeBD
{
  [Guid("8ADF7A09-BB07-4278-BC51-954D34A3AF12"),
	ComVisible(true)]
  public interface IKSlCriDe 
  {
    void Set_Appserver(string direccion, string servicio);
    int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
    int Generic(object pDataIN, out object pDataOUT);
    DateTime BuscarFechaServidor();
    void ActualizarSalidas(string pStCodProg);
    void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
    int GenerarRMT(object pDataIN);
    void AsignaEmpresa(object pDataIN);
    int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
  }
}
