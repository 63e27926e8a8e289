namespace LorvaBex.Import_Customer {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="Service1Soap", Namespace="http://tempuri.org/")]
    public partial class Service1 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Service1() {
            this.Url = "https://import.service.example/Import_WebService/Import_Cust.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/InsertData", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InsertData(string Dealer_id, string Showroom_id, string Last_name, string First_name, string Employee_Id, string Home_Phone, string Work_Phone, string Extension, string Cell_Phone, string Address, string City, string State, string ZIP, string Country, string Email, string Company, string Birthdate, string Invoice_ID, int Item_Sold, int Adver_Code, double Sale_Amount, int Accessory_Amount, int Warranty_Amount, int Credit, int Square_Feet, System.DateTime Import_Date) {
            object[] results = this.Invoke("InsertData", new object[] {
                        Dealer_id,
                        Showroom_id,
                        Last_name,
                        First_name,
                        Employee_Id,
                        Home_Phone,
                        Work_Phone,
                        Extension,
                        Cell_Phone,
                        Address,
                        City,
                        State,
                        ZIP,
                        Country,
                        Email,
                        Company,
                        Birthdate,
                        Invoice_ID,
                        Item_Sold,
                        Adver_Code,
                        Sale_Amount,
                        Accessory_Amount,
                        Warranty_Amount,
                        Credit,
                        Square_Feet,
                        Import_Date});
            return ((string)(results[0]));
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void InsertDataCompletedEventHandler(object sender, InsertDataCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void Get_CustomerDataCompletedEventHandler(object sender, Get_CustomerDataCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InsertDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal InsertDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Get_CustomerDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal Get_CustomerDataCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}
