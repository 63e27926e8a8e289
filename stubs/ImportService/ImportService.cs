// Stand-in for the customer import web service that ServiceURL names (the real one is not
// reachable here). It serves SOAP 1.1 InsertData at that URL's path with HttpListener, appends each
// record it receives as one line (name=value, tab-separated) to a file, and answers
// InsertDataResponse with a result made from the record.
// Usage: mono ImportService.exe SERVICE_URL RECORD_FILE
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

static class ImportService
{
    static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    static readonly XNamespace Tns = "http://tempuri.org/";

    static void Main(string[] args)
    {
        Uri url = new Uri(args[0]);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url.GetLeftPart(UriPartial.Authority) + "/");
        listener.Start();
        Console.WriteLine("Import service stand-in at {0}, records to {1}", url, args[1]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            XElement answer;
            try
            {
                if (context.Request.Url.AbsolutePath != url.AbsolutePath) throw new ArgumentException("No service at " + context.Request.Url.AbsolutePath);
                XElement call = XDocument.Load(context.Request.InputStream).Descendants(Tns + "InsertData").Single();
                string record = string.Join("\t", call.Elements().Select(e => e.Name.LocalName + "=" + e.Value));
                File.AppendAllText(args[1], record + Environment.NewLine);
                Console.WriteLine(record);
                answer = new XElement(Tns + "InsertDataResponse", new XElement(Tns + "InsertDataResult",
                    string.Format("Imported invoice {0} for {1} {2}", (string)call.Element(Tns + "Invoice_ID"), (string)call.Element(Tns + "First_name"), (string)call.Element(Tns + "Last_name"))));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message));
                context.Response.StatusCode = 500;
            }
            byte[] body = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer)).ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
