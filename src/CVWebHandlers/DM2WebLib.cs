namespace DM2WebLib
{
    /// <summary>
    /// Hands a request's XML to the CommServe and returns the reply's XML; errorResponse is set when it fails
    /// </summary>
    public delegate string HandleXMLReqInterface(string function, string reqXml, uint messageType, ref CVGuiMsg.GenericResp errorResponse, string xmlFeatures = "");
}
