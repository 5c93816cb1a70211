/*
 * Computes and stores commission bonuses for a commission period, and exports commission reports
 * as spreadsheets. The patron, retirement and RTI recalculations each clear the period's stored
 * bonus first and then write it again. Patron and retirement walk each purchase's sponsor upline
 * in parallel and apply a table keyed by upline depth, giving a percentage and minimum range or
 * package. Read methods build their results from several data-layer calls. The two report methods
 * write an .xlsx under StaticFiles/ReportCommission and return only its file name. Recalculation
 * and update methods catch every exception and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Galletix.Data.Interfaces;
using Galletix.Entities;
using Galletix.Entities.Request;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Galletix.Domain;
public class UserCommissionManager{

    private readonly IUserCommissionDAL _userCommissionDAL;
    private readonly IPurchaseDAL _purchaseDAL;
    private readonly ICommissionWholesaleDAL _commissionWholesaleDAL;

    public UserCommissionManager(IUserCommissionDAL userCommissionDAL, IPurchaseDAL purchaseDAL, ICommissionWholesaleDAL commissionWholesaleDAL){
        _userCommissionDAL = userCommissionDAL;
        _purchaseDAL = purchaseDAL;
        _commissionWholesaleDAL = commissionWholesaleDAL;
    }

    /// <summary>
    /// The period summary is fetched first because both detail lists are looked up by its
    /// CommissionId. The history and to-be-collected amounts are keyed by user only, so they span
    /// all periods.
    /// </summary>
    public CommissionByUser GetCommissionByUser(RequestUserCommissionByUser request){
        CommissionByUser commissionByUser =  _userCommissionDAL.GetCommissionByUser(request.UserId, request.CommissionPeriodId);

        commissionByUser.HistoricalCommission = _userCommissionDAL.GetHistoricalCommissionByUser(request.UserId);
        commissionByUser.DetailPatronBonus = _userCommissionDAL.GetDetailPatronBonus(commissionByUser.CommissionId);
        commissionByUser.detailRetirementBonus = _userCommissionDAL.GetDetailRetirementBonusByUser(commissionByUser.CommissionId);
        commissionByUser.CommissionToBeCollected = _userCommissionDAL.GetCommissionToBeCollected(request.UserId);
        
        return commissionByUser;
    }

    /// <summary>
    /// Clears the period's patron bonus, then rebuilds it from the period's purchases. If anything
    /// throws after the clear, the method returns false and the period may be left cleared or only
    /// partly rebuilt.
    /// </summary>
    public bool RecalculationPatronBonus(RequestCommissionPeriodId requestRecalculation){
	try{
        
        _userCommissionDAL.CleanPatronBonusByPeriod(requestRecalculation.CommissionPeriodId);
		
        // The table is built once and only read by the parallel workers below. A Dictionary can be
        // read concurrently as long as nothing writes to it.
        Dictionary<int, DictionaryForPatronBonus> dictionaryPatronBonus = GetDictionaryPatronBonus();

        
        List<PurchasesForPatronBonus> listPurchasesForPatron = _purchaseDAL.GetPurchasesForPatronBonus(requestRecalculation.CommissionPeriodId);


        
        // Up to five purchases are processed at once, so the data layer's lookup and update
        // methods are called concurrently, in no fixed order. An exception in any worker is raised
        // here as an AggregateException and is caught below.
        Parallel.ForEach(listPurchasesForPatron, new ParallelOptions { MaxDegreeOfParallelism = 5 }, purchase => {
            ProcessPatronBonus(purchase, requestRecalculation.CommissionPeriodId, dictionaryPatronBonus);
        });
        return true;
	}
	catch (Exception ex) {
		return false;
	}
    }

    

    /// <summary>
    /// Pays one purchase's patron bonus up the buyer's upline. For example, with RealPoints 100, a
    /// sponsor at i = 0 with RangeId 1 and PackageId 4 gets 100 * 0.75 = 75 in Level1. A sponsor at
    /// i = 2 needs PackageId 5 or more and gets 12 in Level3. A sponsor below the thresholds is
    /// skipped, but deeper sponsors are still checked.
    /// </summary>
    private void ProcessPatronBonus(PurchasesForPatronBonus purchasesForPatron, int commissionPeriodId, Dictionary<int, DictionaryForPatronBonus> dictionaryPatronBonus){
        List<UserNetworkForPatronBonus> listUserNetwork = _userCommissionDAL.GetUserNetworkForPatronBonus(purchasesForPatron.UserId, commissionPeriodId);

        // Index i is the depth in the upline list and also the key into the level table, so only
        // the first seven entries (i = 0..6) have a rule; the data layer returns no more than seven
        // sponsors, as past that TryGetValue would leave bonus null.
        for (int i = 0; i < listUserNetwork.Count; i++){
            dictionaryPatronBonus.TryGetValue(i, out var bonus);

            // Both minimums must be met; meeting only the range or only the package pays nothing
            // at this depth.
            if(listUserNetwork[i].RangeId >= bonus.RangeId && listUserNetwork[i].PackageId >= bonus.PackageId){
                double calculateCommission = purchasesForPatron.RealPoints * bonus.Percentage;

                // Exactly one of Level1 to Level7 carries the amount, chosen by depth i, and
                // PatronBonus repeats the same amount. One update call is made for each qualifying
                // sponsor of each purchase.
                DataForUpdatePatronBonus dataForUpdatePatronBonus = new(){
                CommissionPeriodId = commissionPeriodId,
                UserId = listUserNetwork[i].UserID,
                PatronBonus = calculateCommission,
                Level1 = i==0 ? calculateCommission : 0,
                Level2 = i==1 ? calculateCommission : 0,
                Level3 = i==2 ? calculateCommission : 0,
                Level4 = i==3 ? calculateCommission : 0,
                Level5 = i==4 ? calculateCommission : 0,
                Level6 = i==5 ? calculateCommission : 0,
                Level7 = i==6 ? calculateCommission : 0,
                };

                _userCommissionDAL.UpdatePatronBonusByPeriod(dataForUpdatePatronBonus);
                
            }
        }
    }


   
    /// <summary>
    /// The depth table for the patron bonus. Depth 0 pays 0.75 of the purchase points, and depths 1
    /// to 6 pay 0.12 each. The minimum range and package never fall as depth grows. A new
    /// dictionary is built on every call.
    /// </summary>
    private Dictionary<int, DictionaryForPatronBonus> GetDictionaryPatronBonus(){

        Dictionary<int, DictionaryForPatronBonus> percentageByLevel = new(){
            {0, new DictionaryForPatronBonus{ Percentage = 0.75, RangeId = 1, PackageId = 4 }},
            {1, new DictionaryForPatronBonus{ Percentage = 0.12, RangeId = 1, PackageId = 4 }},
            {2, new DictionaryForPatronBonus{ Percentage = 0.12, RangeId = 1, PackageId = 5 }},
            {3, new DictionaryForPatronBonus{ Percentage = 0.12, RangeId = 2, PackageId = 5 }},
            {4, new DictionaryForPatronBonus{ Percentage = 0.12, RangeId = 3, PackageId = 6 }},
            {5, new DictionaryForPatronBonus{ Percentage = 0.12, RangeId = 4, PackageId = 6 }},
            {6, new DictionaryForPatronBonus{ Percentage = 0.12, RangeId = 5, PackageId = 7 }},
        };

        return percentageByLevel;
    }



    /// <summary>
    /// Follows the same clear, load table, parallel rebuild pattern as the patron recalculation,
    /// with the same five-way parallelism and the same false-on-exception result.
    /// </summary>
    public bool RecalculationRetirementBonus(RequestCommissionPeriodId requestRecalculation){
        try
        {
        _userCommissionDAL.CleanRetirementBonusByPeriod(requestRecalculation.CommissionPeriodId);

        Dictionary<int, DictionaryForRetirementBonus> dictionaryRetirement = GetDictionaryRetirementBonus();

        List<PurchasesForRetirementBonus> listPurchasesForRetirement =_purchaseDAL.GetPurchasesForRetirementBonus(requestRecalculation.CommissionPeriodId);
        
        Parallel.ForEach(listPurchasesForRetirement, new ParallelOptions { MaxDegreeOfParallelism = 5 }, purchase => {
            ProcessRetirementBonus(purchase, requestRecalculation.CommissionPeriodId, dictionaryRetirement);
        });

        return true;
        }
        catch (System.Exception ex){
            return false;
        }   
        
    }

    /// <summary>
    /// Pays one purchase's retirement bonus up the upline using only the range minimum, with no
    /// package check. For example, RealPoints 200 at i = 2 with RangeId 2 or more gives 200 * 0.30
    /// = 60 in Level3. Level10 is always zero because the table stops at depth 8.
    /// </summary>
    private void ProcessRetirementBonus(PurchasesForRetirementBonus purchases, int commissionPeriodId, Dictionary<int, DictionaryForRetirementBonus> dictionaryRetirement){
        List<UserNetworkForRetirementBonus> listUserNetwork = _userCommissionDAL.GetUserNetworkForRetirementBonus(purchases.UserId, commissionPeriodId);

        for (int i = 0; i < listUserNetwork.Count; i++){
            // Only nine levels (i = 0..8) are defined; the data layer returns no more than nine
            // sponsors, as a deeper list would get a null bonus here.
            dictionaryRetirement.TryGetValue(i, out var bonus);

            if(listUserNetwork[i].RangeId >= bonus.RangeId){
            double calculateCommission = purchases.RealPoints * bonus.Percentage;

            DataForUpdateRetirementBonus dataForUpdateRetirementBonus = new(){
                CommissionPeriodId = commissionPeriodId,
                UserId = listUserNetwork[i].UserID,
                RetirementBonus = calculateCommission,
                Level1 = i==0 ? calculateCommission : 0,
                Level2 = i==1 ? calculateCommission : 0,
                Level3 = i==2 ? calculateCommission : 0,
                Level4 = i==3 ? calculateCommission : 0,
                Level5 = i==4 ? calculateCommission : 0,
                Level6 = i==5 ? calculateCommission : 0,
                Level7 = i==6 ? calculateCommission : 0,
                Level8 = i==7 ? calculateCommission : 0,
                Level9 = i==8 ? calculateCommission : 0,
                Level10 = 0
            };
            
            _userCommissionDAL.UpdateRetirementBonusByPeriod(dataForUpdateRetirementBonus);

            }

        }
    }

    /// <summary>
    /// The depth table for the retirement bonus, with nine depths. The percentages peak at 0.30 at
    /// depth 2 and fall to 0.01 at the deepest levels. The range minimum is 1 for the first two
    /// depths and then rises by one per depth up to 8.
    /// </summary>
    private Dictionary<int, DictionaryForRetirementBonus> GetDictionaryRetirementBonus(){

        Dictionary<int, DictionaryForRetirementBonus> percentageByLevel = new(){
            {0, new DictionaryForRetirementBonus{ Percentage = 0.10, RangeId = 1 }},
            {1, new DictionaryForRetirementBonus{ Percentage = 0.20, RangeId = 1 }},
            {2, new DictionaryForRetirementBonus{ Percentage = 0.30, RangeId = 2 }},
            {3, new DictionaryForRetirementBonus{ Percentage = 0.20, RangeId = 3 }},
            {4, new DictionaryForRetirementBonus{ Percentage = 0.20, RangeId = 4 }},
            {5, new DictionaryForRetirementBonus{ Percentage = 0.02, RangeId = 5 }},
            {6, new DictionaryForRetirementBonus{ Percentage = 0.01, RangeId = 6 }},
            {7, new DictionaryForRetirementBonus{ Percentage = 0.01, RangeId = 7 }},
            {8, new DictionaryForRetirementBonus{ Percentage = 0.01, RangeId = 8}},
        };

        return percentageByLevel;        
    }


    /// <summary>
    /// The RTI bonus is computed entirely in the data layer: clear, then update, for the period. If
    /// the update throws, the method returns false and the period stays cleared.
    /// </summary>
    public bool RecalculationRTIBonus(RequestCommissionPeriodId requestRecalculation){
        try
        {
            _userCommissionDAL.CleanRTIBonusByPeriod(requestRecalculation.CommissionPeriodId);
            _userCommissionDAL.UpdateRTIBonusByPeriod(requestRecalculation.CommissionPeriodId);
            return true;
        }
        catch (System.Exception ex)
        {
            return false;
        }
    }

    /// <summary>
    /// The count and the page of rows come from two separate calls with the same request. Page and
    /// Size are echoed from the request unchanged.
    /// </summary>
    public GetUserCommissionPagination GetUserCommissionForAdmin (RequestUserCommissionForAdmin request){
        
        int countCommissions = _userCommissionDAL.CountCommissionForAdmin(request);
        // The cast to double prevents integer division, so a partial last page still counts, for
        // example 45 rows at size 10 give ceil(4.5) = 5 pages. A size of zero gives infinity or
        // NaN, and the int cast of that result is not meaningful.
        double divisionTotalPages = (double) countCommissions / request.size;
        int totalPages = (int) Math.Ceiling(divisionTotalPages);

        GetUserCommissionPagination data = new(){
            TotalPages = totalPages,
            Page = request.number,
            Size = request.size,
            UserCommissionForAdmin = _userCommissionDAL.GetCommissionForAdmin(request)
        };
        return data;
    }
    


    /// <summary>
    /// Builds the network report: one bold, grey header row, then one row per record, with columns
    /// taken from the entity's properties by reflection.
    /// </summary>
    public string GetReportNetworkWithCommission(RequestCommissionPeriodId request){
        List<ReportNetworkWithCommission> list =  _userCommissionDAL.GetReportNetworkWithCommission(request.CommissionPeriodId);

        // The file name is the local time down to the second and a new Guid, so two exports in the
        // same second don't overwrite each other through FileMode.Create.
        string namefile = DateTime.Now.ToString("ddMMyyyy_HHmmss_") + Guid.NewGuid().ToString("N") + ".xlsx";
        // FileStream does not create missing folders, so StaticFiles/ReportCommission must already
        // exist under the current directory, or the write throws DirectoryNotFoundException.
        string pathBase = Path.Combine(Directory.GetCurrentDirectory(), "StaticFiles/ReportCommission");
        string pathfinal = pathBase + "/" + namefile;

        
        IWorkbook workbook= new XSSFWorkbook();
        ISheet excelSheet = workbook.CreateSheet("Puntos y Comision");

        IRow headerRow = excelSheet.CreateRow(0);

        // Header names and widths are looked up by the same column index, so the entity must have
        // at most twelve properties, or the lookup throws KeyNotFoundException. Cell values follow
        // the order reflection returns the properties in, so that order must match the header
        // names.
        PropertyInfo[] propertyInfoArray = typeof(ReportNetworkWithCommission).GetProperties();
        int cantidad = propertyInfoArray.Length;

        // One style object is shared by every header cell rather than created per cell.
        ICellStyle headerCellStyle = workbook.CreateCellStyle();
        IFont headerFont = workbook.CreateFont();
        headerFont.IsBold = true;
        headerFont.Color = IndexedColors.White.Index;
        headerCellStyle.SetFont(headerFont);
        headerCellStyle.FillForegroundColor = IndexedColors.Grey40Percent.Index;
        headerCellStyle.FillPattern = FillPattern.SolidForeground;


        for (int columna = 0; columna < cantidad; columna++){
            ICell cell = headerRow.CreateCell(columna);
            cell.SetCellValue(GetDisplayNameReportNetworkWithCommission(columna));
            cell.CellStyle = headerCellStyle;

            // Column widths are in 1/256ths of a character, so an entry of 20 becomes 5120, about
            // twenty characters wide.
            excelSheet.SetColumnWidth(columna,GetWidthColumnReportNetworkWithCommission(columna)*256);
        }


        for(int row = 0; row <list.Count; row++){
            // Data starts at sheet row 1 because row 0 holds the headers.
            IRow dataRow = excelSheet.CreateRow(row + 1); 

            for(int column = 0; column<cantidad; column++){
                ICell cell = dataRow.CreateCell(column);
                object value = propertyInfoArray[column].GetValue(list[row]);

                // Only int and double become numeric cells. Anything else, such as a decimal or a
                // DateTime, is written as its ToString text, and null becomes an empty cell.
                switch (value)
                {
                    case int intValue:
                        cell.SetCellValue(intValue);
                        break;
                    case double doubleValue:
                        cell.SetCellValue(doubleValue);
                        break;
                    default:
                        cell.SetCellValue(value?.ToString() ?? string.Empty);
                        break;
                }
            }
        }

        using (var fileStream = new FileStream(pathfinal, FileMode.Create, FileAccess.Write)){
            workbook.Write(fileStream);
        }

        // Only the file name is returned; the caller must know the folder it was written to.
        return namefile;
    }


    /// <summary>
    /// Widths, in characters, for the twelve network-report columns, keyed by column index.
    /// </summary>
    private int GetWidthColumnReportNetworkWithCommission(int i){
        
        Dictionary<int, int> widthColumn= new(){
            {0 , 20},
            {1 , 10},
            {2 , 35},
            {3 , 40},
            {4 , 13},
            {5 , 13},
            {6 , 15},
            {7 , 13},
            {8 , 13},
            {9 , 13},
            {10 , 13},
            {11 , 13},
        };

        return widthColumn[i];
    }

    /// <summary>
    /// Header text shown in the sheet, in the same index order as the widths.
    /// </summary>
    private string GetDisplayNameReportNetworkWithCommission(int i) {
        Dictionary<int, string> displayNamecolumn = new(){
            {0 , "Periodo"},
            {1 , "Usuario"},
            {2 , "Nombres"},
            {3 , "Apellidos"},
            {4 , "PP"},
            {5 , "VG"},
            {6 , "Status"},
            {7 , "Bono Patrocinio"},
            {8 , "Bono Jubilacion"},
            {9 , "BonoRTI"},
            {10 , "Bono Extra"},
            {11 , "Comisión Total"},
        };

        return displayNamecolumn[i];
    }



    /// <summary>
    /// Same steps as the network report, with the general commission entity and its nine-entry
    /// width and name tables.
    /// </summary>
    public string GetReportGeneralCommission(RequestCommissionPeriodId request){
        List<ReportGeneralCommission> list =  _userCommissionDAL.GetReportGeneralCommission(request.CommissionPeriodId);

        string namefile = DateTime.Now.ToString("ddMMyyyy_HHmmss_") + Guid.NewGuid().ToString("N") + ".xlsx";
        string pathBase = Path.Combine(Directory.GetCurrentDirectory(), "StaticFiles/ReportCommission");
        string pathfinal = pathBase + "/" + namefile;

        
        IWorkbook workbook= new XSSFWorkbook();
        ISheet excelSheet = workbook.CreateSheet("Comision");

        IRow headerRow = excelSheet.CreateRow(0);

        // As in the network report, the entity may have at most nine properties here, or the index
        // lookups throw.
        PropertyInfo[] propertyInfoArray = typeof(ReportGeneralCommission).GetProperties();
        int cantidad = propertyInfoArray.Length;

        ICellStyle headerCellStyle = workbook.CreateCellStyle();
        IFont headerFont = workbook.CreateFont();
        headerFont.IsBold = true;
        headerFont.Color = IndexedColors.White.Index;
        headerCellStyle.SetFont(headerFont);
        headerCellStyle.FillForegroundColor = IndexedColors.Grey40Percent.Index;
        headerCellStyle.FillPattern = FillPattern.SolidForeground;


        for (int columna = 0; columna < cantidad; columna++){
            ICell cell = headerRow.CreateCell(columna);
            cell.SetCellValue(GetDisplayNameReportGeneralCommission(columna));
            cell.CellStyle = headerCellStyle;

            excelSheet.SetColumnWidth(columna,GetWidthColumnReportGeneralCommission(columna)*256);
        }


        for(int row = 0; row <list.Count; row++){
            IRow dataRow = excelSheet.CreateRow(row + 1); 

            for(int column = 0; column<cantidad; column++){
                ICell cell = dataRow.CreateCell(column);
                object value = propertyInfoArray[column].GetValue(list[row]);

                switch (value)
                {
                    case int intValue:
                        cell.SetCellValue(intValue);
                        break;
                    case double doubleValue:
                        cell.SetCellValue(doubleValue);
                        break;
                    default:
                        cell.SetCellValue(value?.ToString() ?? string.Empty);
                        break;
                }
            }
        }
        // The file is named and written the same way as the network report.
        using (var fileStream = new FileStream(pathfinal, FileMode.Create, FileAccess.Write)){
            workbook.Write(fileStream);
        }

        return namefile;
    }


    /// <summary>
    /// Widths, in characters, for the nine general-report columns, keyed by column index.
    /// </summary>
    private int GetWidthColumnReportGeneralCommission(int i){
        
        Dictionary<int, int> widthColumn= new(){
            {0 , 20},
            {1 , 10},
            {2 , 35},
            {3 , 40},
            {4 , 13},
            {5 , 13},
            {6 , 13},
            {7 , 13},
            {8 , 14},
        };

        return widthColumn[i];
    }

    /// <summary>
    /// Header text for the general report, in the same index order as its widths.
    /// </summary>
    private string GetDisplayNameReportGeneralCommission(int i) {
        Dictionary<int, string> displayNamecolumn = new(){
            {0 , "Periodo"},
            {1 , "Usuario"},
            {2 , "Nombres"},
            {3 , "Apellidos"},
            {4 , "Bono Patrocinio"},
            {5 , "Bono Jubilacion"},
            {6 , "Bono RTI"},
            {7 , "Bono Extra"},
            {8 , "Comision Total"},
        };

        return displayNamecolumn[i];
    }



    public  DetailCommissionByCommissionId GetDetailCommissionByCommissionId(RequestCommissionId request){
        return _userCommissionDAL.GetDetailCommissionByCommissionId(request);
    }



    /// <summary>
    /// Any exception from the update becomes false, and the exception itself is not passed on.
    /// </summary>
    public bool UpdateCommissionUserByCommissionId(RequestUpdateCommissionByCommissionId request){
        try
        {
            _userCommissionDAL.UpdateCommissionUserByCommissionId(request);
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }


    /// <summary>
    /// Unlike the other recalculations, this one clears nothing first. It saves one row per store,
    /// one at a time. A failure partway through returns false, and rows saved before the failure
    /// are not undone here.
    /// </summary>
    public bool RecalculationCommissionWholesale(RequestCommissionPeriodId request){
        try
        {
            var purchaseCommissionWholesale = _purchaseDAL.GetRecalculationCommissionWholesale(request.CommissionPeriodId);

            foreach(var purchase in purchaseCommissionWholesale){
                _commissionWholesaleDAL.SaveCommissionWholesale(request.CommissionPeriodId, purchase.StoreId, purchase.CommissionWholesale);
            }
            

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
}
