/*
 * Records and reads commission-wallet movements through the movement, user-commission and
 * commission-period data layers, and exports them to an Excel report. Requests made by users
 * become outgoing rows. Admin entries, commission shared by another user and per-period commission
 * loads become incoming rows tied to a commission period. Sharing writes the sender's outgoing row
 * and the receiver's incoming row inside one TransactionScope, the only transaction in this class.
 * The save, share, update and load methods catch every exception and report it as a false flag or
 * a failure message instead of rethrowing.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using Galletix.Entities.Request;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Transactions;

namespace Galletix.Domain
{
    /// <summary>
    /// Holds no state besides the three injected data-access objects, so every call works only
    /// through them.
    /// </summary>
    public class MovementOfCommitteesManager
    {
        private readonly IMovementOfCommitteesDAL _movementOfCommitteesDAL;
        private readonly IUserCommissionDAL _userCommissionDAL;
        private readonly IComissionPeriodDAL _comissionPeriodDAL;

        public MovementOfCommitteesManager(IMovementOfCommitteesDAL movementOfCommitteesDAL, IUserCommissionDAL userCommissionDAL, IComissionPeriodDAL comissionPeriodDAL)
        {
            _movementOfCommitteesDAL = movementOfCommitteesDAL;
            _userCommissionDAL = userCommissionDAL;
            _comissionPeriodDAL = comissionPeriodDAL;
        }

        /// <summary>
        /// Builds one page of a user's movements. The rows come from the data layer unchanged, and
        /// TotalPages is the total row count divided by request.size, rounded up: for example 45
        /// rows at size 10 give 4.5, so 5 pages. request.size must be positive because the count is
        /// divided by it.
        /// </summary>
        public GetMovementOfCommitteesPagination GetMovementOfCommitteesForUser(RequestMovementOfCommittees request)
        {
            // The cast to double keeps the fraction that integer division would drop, so
            // Math.Ceiling can round a partial last page up to a whole page.
            var count = _movementOfCommitteesDAL.GetCountMovementOfCommitteesForUser(request) / (double)request.size;

            GetMovementOfCommitteesPagination movementOfCommittees = new GetMovementOfCommitteesPagination
            {
                TotalPages = (int)Math.Ceiling(count),
                Page = request.number,
                Size = request.size,
                MovementOfCommitteesForUsers = _movementOfCommitteesDAL.GetMovementOfCommitteesForUser(request)
            };

            return movementOfCommittees;
        }
        /// <summary>
        /// Records a user's request as a 'Salida' row in 'Pendiente' status, carrying the user's
        /// concept, receipt, file name and amount, with mapping type fixed at 3. Returns false
        /// instead of throwing if the data layer fails.
        /// </summary>
        public bool SaveMovementOfCommittees(RequestSaveMovementOfCommitteesByUser request)
        {
            bool data = true;
            try
            {
                var saveMovementOfCommittees = new SaveMovementOfCommitteesForUser
                {
                    UserId = request.userId,
                    MappingTypeMovementOfCommitteesId = 3,
                    TypeOfMovement = "Salida",
                    Concept = request.concept,
                    Receipt = request.receipt,
                    FileName = request.fileName,
                    Amount = request.amount,
                    Status = "Pendiente",
                    Observation = "",
                    CreationTime = DateTime.Now,
                    LastModifierTime = DateTime.Now,
                    CreationUser = 1,
                    LastModifierUser = 1
                };

                _movementOfCommitteesDAL.SaveMovementOfCommittees(saveMovementOfCommittees);
            }
            catch (Exception)
            {
                data = false;
            }
            return data;
        }
        /// <summary>
        /// Moves part of a user's collectable commission to another user. A zero or negative amount
        /// is refused first. The amount is then checked against GetCommissionToBeCollected: a
        /// balance of 100 allows 40 but refuses 150. Only an accepted amount produces the two rows,
        /// and any exception becomes a generic failure message with isSuccess false.
        /// </summary>
        public GeneralReponseCommission ShareMovementOfCommittees(RequestShareMovementOfCommitteesByUser request)
        {
            var response = new GeneralReponseCommission();
            try
            {
                if (request.amount <= 0)
                {
                    response.isSuccess = false;
                    response.message = "El monto ingresado debe ser mayor a cero";
                    return response;
                }
                var comissionCurrent = _userCommissionDAL.GetCommissionToBeCollected(request.userId);
                // Equal amounts pass, so a user can share the whole balance.
                if (comissionCurrent >= request.amount)
                {
                    var saveMovementOfCommittees = new SaveMovementOfCommitteesForUser
                    {
                        UserId = request.userId,
                        TypeOfMovement = "Salida",
                        MappingTypeMovementOfCommitteesId = 5,
                        Concept = "Comisión compartida al usuario " + request.receivingUserName,
                        Receipt = "",
                        FileName = "",
                        Amount = request.amount,
                        Status = "Realizado",
                        Observation = "",
                        CreationTime = DateTime.Now,
                        LastModifierTime = DateTime.Now,
                        CreationUser = 1,
                        LastModifierUser = 1
                    };
                    // Both inserts and the period lookup run inside this scope. Complete is
                    // reached only after the second insert returns, so an exception from any of
                    // the three steps leaves the scope uncompleted. Work enlisted in the scope is
                    // then rolled back when the scope is disposed at the end of this block.
                    using var transaction = new TransactionScope();
                    _movementOfCommitteesDAL.SaveMovementOfCommittees(saveMovementOfCommittees);

                    // The receiver's incoming row is filed under whichever commission period the
                    // data layer reports as active at the moment of sharing.
                    var commissionPeriodId = _comissionPeriodDAL.GetCommissionPeriodActive();

                    var request_admin = new SaveMovementOfCommitteesForAdmin
                    {
                        UserId = request.receivingUserId,
                        TypeOfMovement = "Ingreso",
                        PurchaseId = null,
                        MappingTypeMovementOfCommitteesId = 2,
                        Concept = "Comisión compartida del usuario " + request.userName,
                        Amount = request.amount,
                        Status = "Realizado",
                        CommissionPeriodId = commissionPeriodId,
                        CreationTime = DateTime.Now,
                        CreationUser = 1
                    };
                    _movementOfCommitteesDAL.SaveMovementOfCommitteesForAdmin(request_admin);
                    transaction.Complete();
                    response.isSuccess = true;
                }
                else
                {
                    response.isSuccess = false;
                    response.message = "El monto ingresado es mayor a su comisión actual";
                }

            }
            catch (Exception)
            {
                response.isSuccess = false;
                response.message = "Ocurrió un error, intentelo de nuevo porfavor!";
            }
            return response;
        }
        /// <summary>
        /// Uses the same paging rule as the user listing: the count divided by a positive
        /// request.size, rounded up, over the admin view of movements.
        /// </summary>
        public GetMovementOfCommitteesPaginationForAdmin GetMovementOfCommitteesForAdmin(RequestMovementOfCommitteesForAdmin request)
        {
            var count = _movementOfCommitteesDAL.GetCountMovementOfCommitteesForAdmin(request) / (double)request.size;

            GetMovementOfCommitteesPaginationForAdmin movementOfCommittees = new GetMovementOfCommitteesPaginationForAdmin
            {
                TotalPages = (int)Math.Ceiling(count),
                Page = request.number,
                Size = request.size,
                MovementOfCommitteesForAdmin = _movementOfCommitteesDAL.GetMovementOfCommitteesForAdmin(request)
            };

            return movementOfCommittees;
        }
        /// <summary>
        /// Stores an admin-entered incoming row, taking purchase, mapping type and commission
        /// period from the request. The status is always 'Realizado', and failures come back as
        /// false.
        /// </summary>
        public bool SaveMovementOfCommitteesForAdmin(RequestSaveMovementOfCommitteesByAdmin request)
        {
            bool data = true;
            try
            {
                var saveMovementOfCommittees = new SaveMovementOfCommitteesForAdmin
                {
                    UserId = request.userId,
                    TypeOfMovement = "Ingreso",
                    PurchaseId = request.purchaseId,
                    MappingTypeMovementOfCommitteesId = request.mappingTypeMovementOfCommitteesId,
                    Concept = request.concept,
                    Amount = request.amount,
                    Status = "Realizado",
                    CommissionPeriodId = request.commissionPeriodId,
                    CreationTime = DateTime.Now,
                    CreationUser = 1
                };
                _movementOfCommitteesDAL.SaveMovementOfCommitteesForAdmin(saveMovementOfCommittees);
            }
            catch (Exception)
            {
                data = false;
            }
            return data;
        }

        /// <summary>
        /// Overwrites the movement identified by movementOfCommitteesId with every editable field
        /// from the request and stamps the modification time. Returns false on any exception.
        /// </summary>
        public bool UpdateMovementOfCommitteesForAdmin(RequestUpdateMovementOfCommitteesByAdmin request)
        {
            bool data = true;
            try
            {
                var saveMovementOfCommittees = new UpdateMovementOfCommitteesByAdmin
                {
                    Concept = request.concept,
                    Amount = request.amount,
                    Status = request.status,
                    FileName = request.fileName,
                    MovementOfCommitteesId = request.movementOfCommitteesId,
                    PurchaseId = request.purchaseId,
                    MappingTypeMovementOfCommitteesId = request.mappingTypeMovementOfCommitteesId,
                    UserId = request.userId,
                    CommissionPeriodId = request.commissionPeriodId,
                    Observation = request.observation,
                    LastModifierTime = DateTime.Now,
                    LastModifierUser = 1
                };
                _movementOfCommitteesDAL.UpdateMovementOfCommitteesForAdmin(saveMovementOfCommittees);
            }
            catch (Exception)
            {
                data = false;
            }
            return data;
        }
        /// <summary>
        /// Reloads a commission period. The period's admin movements are passed to the clean call
        /// first, then one incoming row is saved for each user returned by GetUsersWithComission,
        /// with the period name as concept. Because clearing comes before any insert, rows added by
        /// this run are never removed by it.
        /// </summary>
        public bool InsertComissionTobeReceived(RequestCommissionPeriodId request)
        {
            bool data = true;

            try
            {
                _movementOfCommitteesDAL.CleanMovementOfCommitteesForAdmin(request.CommissionPeriodId);
                var comission = _userCommissionDAL.GetUsersWithComission(request.CommissionPeriodId);

                // With no users returned, nothing is inserted and the method still returns true.
                if (comission.Any())
                {
                    var ListToInsert = comission.Select(s => new SaveMovementOfCommitteesForAdmin
                    {
                        UserId = s.UserId,
                        TypeOfMovement = "Ingreso",
                        MappingTypeMovementOfCommitteesId = 1,
                        PurchaseId = null,
                        Concept = s.PeriodName,
                        Amount = s.AmountCommission,
                        Status = "Realizado",
                        CommissionPeriodId = request.CommissionPeriodId,
                        CreationTime = DateTime.Now,
                        CreationUser = 1
                    }).ToList();

                    // Up to five saves run at once, with no transaction around them. An exception
                    // in any save reaches the catch below wrapped in an AggregateException and
                    // makes the method return false; nothing here undoes rows that were already
                    // saved.
                    Parallel.ForEach(ListToInsert, new ParallelOptions { MaxDegreeOfParallelism = 5 }, movement =>
                    {
                        _movementOfCommitteesDAL.SaveMovementOfCommitteesForAdmin(movement);
                    });
                }
            }
            catch (Exception)
            {
                data = false;
            }
            return data;
        }

        public DetailMovementOfCommittees GetDetailMovementOfCommittees(RequestMovementOfCommitteesId request)
        {
            return _movementOfCommitteesDAL.GetDetailMovementOfCommittees(request);
        }

        /// <summary>
        /// Exports the report rows to an .xlsx file and returns only its file name, not the full
        /// path. Row 0 holds the styled headers, and row i+1 holds dataExport[i]. Column j pairs
        /// property j of MovementOfCommitteesForReport with header j and width j.
        /// </summary>
        public string GetMovementOfCommitteesForReport(RequestMovementOfCommitteesForReport request)
        {
            var dataExport = _movementOfCommitteesDAL.GetMovementOfCommitteesForReport(request);
            // A timestamp plus a GUID in 'N' form (32 hex digits, no dashes) keeps two exports
            // made in the same second from getting the same name.
            string fileName = DateTime.Now.ToString("ddMMyyyy_HHmmss_") + Guid.NewGuid().ToString("N") + ".xlsx";
            // The folder is resolved against the process working directory and must already exist,
            // because FileStream creates the file but not missing directories.
            string path_export = Path.Combine(Directory.GetCurrentDirectory(), "StaticFiles/ReportMovementOfCommittees") + "/" + fileName;

            IWorkbook workbook = new XSSFWorkbook();
            ISheet _sheet = workbook.CreateSheet("Billetera");
            var headerRow = _sheet.CreateRow(0);

            var properties = typeof(MovementOfCommitteesForReport).GetProperties();
            // Only the first Length - 3 properties, in the order GetProperties returns them,
            // become columns; the last three are left out. Both lookup tables stop at index 10, so
            // this count must stay at 11 or less, or the lookups throw KeyNotFoundException.
            var propertyCount = properties.Length - 3;

            var headerStyle = workbook.CreateCellStyle();
            var font = workbook.CreateFont();
            font.IsBold = true;
            font.Color = IndexedColors.White.Index;
            headerStyle.SetFont(font);
            headerStyle.FillForegroundColor = IndexedColors.Grey40Percent.Index;
            headerStyle.FillPattern = FillPattern.SolidForeground; // Set the fill pattern to solid

            for (var j = 0; j < propertyCount; j++)
            {
                var cell = headerRow.CreateCell(j);
                cell.SetCellValue(GetDisplayNameReport(j));
                cell.CellStyle = headerStyle;
                // NPOI widths are counted in 1/256 of a character, so a table value of 52 becomes
                // 13312 units, about 52 characters wide.
                _sheet.SetColumnWidth(j, GetWidthColumnReport(j) * 256);
            }

            for (int i = 0; i < dataExport.Count; i++)
            {
                var _newRow = _sheet.CreateRow(i + 1);
                for (var j = 0; j < propertyCount; j++)
                {
                    var cell = _newRow.CreateCell(j);
                    var value = properties[j].GetValue(dataExport[i]);

                    // int and double values become numeric cells. Any other type, such as a
                    // string, decimal or DateTime, is written as its ToString text, and null
                    // becomes an empty cell.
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

            // FileMode.Create overwrites a file of the same name. The using block closes the
            // stream, so the file is fully written before its name is returned.
            using (FileStream SaveAsStream = new FileStream(path_export, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(SaveAsStream);
            }
            return fileName;
        }

        /// <summary>
        /// Maps a column index to its width in characters. Indexes outside 0 to 10 throw
        /// KeyNotFoundException.
        /// </summary>
        private int GetWidthColumnReport(int i)
        {
            Dictionary<int, int> table = new Dictionary<int, int>()
            {
                {0,  10},
                {1,  52},
                {2,  20},
                {3,  18},
                {4,  15},
                {5,  13},
                {6,  10},
                {7,  10},
                {8,  13},
                {9,  20},
                {10, 14}
            };
            return table[i];
        }

        /// <summary>
        /// Maps a column index to its header text, in the same index order as the width table and
        /// the property list.
        /// </summary>
        private string GetDisplayNameReport(int i)
        {
            Dictionary<int, string> table = new Dictionary<int, string>()
            {
                {0, "Usuario"},
                {1, "Nombres"},
                {2, "Periodo"},
                {3, "Tipo de Movimiento"},
                {4, "Concepto"},
                {5, "Recibo"},
                {6, "Monto"},
                {7, "Pendiente por Cobrar"},
                {8, "Estado"},
                {9, "Observación"},
                {10, "Fecha"},
            };
            return table[i];
        }

        public List<TypeProcessMovementOfCommittees> GetListTypeProcessMovementOfCommittees()
        {
            return _movementOfCommitteesDAL.GetListTypeProcessMovementOfCommittees();
        }
    }
}
