namespace FrimsLib.doc
{
    /// <summary>Document capture from a device.</summary>
    public class DocCapturePro : BaseClass
    {
        /// <summary>data base64: an Image with no OrderNo, that Unit, Type and Note.</summary>
        public Result UploadDocCapture(string cellno, string type, string unit, string note, string data) =>
            Run(() => AddImage(Cell(cellno), null, unit, int.Parse(type), note, data));
    }
}
