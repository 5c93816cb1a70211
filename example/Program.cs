// Closes one commission period, as a caller of the managers does: recalculates its bonuses and the
// stores' wholesale commissions, pays its commissions into the wallets and writes the general report.
using Galletix.Data;
using Galletix.Domain;
using Galletix.Entities.Request;
using System;
using System.IO;

// Exactly one argument, a whole number, is accepted; anything else prints the usage and exits with
// 1.
if (args.Length != 1 || !int.TryParse(args[0], out int commissionPeriodId))
{
    Console.WriteLine("usage: dotnet run --project example -- <commission period id>");
    return 1;
}

// Same fallback connection as the test fixture when DB_CONNECTION is unset.
string connectionString = Environment.GetEnvironmentVariable("DB_CONNECTION") ?? "Host=localhost;Username=postgres;Password=postgres;Database=galletix";
// The managers write report files into these folders; the file name printed at the end is relative
// to ReportCommission.
Directory.CreateDirectory("StaticFiles/ReportCommission");
Directory.CreateDirectory("StaticFiles/ReportMovementOfCommittees");

// Shared by both managers and read again for the listing below.
var userCommissionDAL = new UserCommissionDAL(connectionString);
var userCommissionManager = new UserCommissionManager(userCommissionDAL, new PurchaseDAL(connectionString), new CommissionWholesaleDAL(connectionString));
var movementOfCommitteesManager = new MovementOfCommitteesManager(new MovementOfCommitteesDAL(connectionString), userCommissionDAL, new ComissionPeriodDAL(connectionString));
var period = new RequestCommissionPeriodId { CommissionPeriodId = commissionPeriodId };

// A step that reports failure is only printed; the steps after it still run.
Console.WriteLine($"Patron bonus recalculated: {userCommissionManager.RecalculationPatronBonus(period)}");
Console.WriteLine($"Retirement bonus recalculated: {userCommissionManager.RecalculationRetirementBonus(period)}");
Console.WriteLine($"RTI bonus recalculated: {userCommissionManager.RecalculationRTIBonus(period)}");
Console.WriteLine($"Wholesale commission recalculated: {userCommissionManager.RecalculationCommissionWholesale(period)}");
// The tests show that a second payment for the same period adds nothing and that a zero commission
// gets no movement, so running this again does not pay twice.
Console.WriteLine($"Commissions paid into the wallets: {movementOfCommitteesManager.InsertComissionTobeReceived(period)}");
foreach (var user in userCommissionDAL.GetUsersWithComission(commissionPeriodId))
{
    Console.WriteLine($"  user {user.UserId}: {user.AmountCommission}");
}
Console.WriteLine($"General commission report: StaticFiles/ReportCommission/{userCommissionManager.GetReportGeneralCommission(period)}");
return 0;
