using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Linq;

namespace FrimsLib.exchg
{
    /// <summary>Cube info: OrderData rows of Kind cube, Name Cube, Value the piece's JSON.</summary>
    public class CubeProcess : BaseClass
    {
        /// <summary>data an array of {"OrderNo","Length","Width","Height","Weight"}: Data the new Ids.</summary>
        public Result SubmitCubeInfoList(string CellNo, string data) => Run(() =>
        {
            DataRow asset = Cell(CellNo);
            return JArray.Parse(data).Select(cube => AddOrderData(asset, (string)cube["OrderNo"], "cube", "Cube", cube.ToString(Formatting.None))).ToList();
        });

        public Result DeleteCubeInfo(string CellNo, string data) => Delete(CellNo, new[] { data });

        /// <summary>data Ids separated by commas.</summary>
        public Result DeleteCubeInfoList(string CellNo, string data) => Delete(CellNo, List(data));

        static Result Delete(string cellNo, string[] ids) => Run(() =>
        {
            DataRow asset = Cell(cellNo);
            foreach (string id in ids)
                Check(Execute("DELETE FROM OrderData WHERE Kind='cube' AND AccountId=@p0 AND Id=@p1", asset["AccountId"], id) > 0, "Cube info " + id + " is not there.");
            return ids.Length;
        });
    }
}
