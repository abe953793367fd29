namespace SelroTro.MotoDB.ExternalServices.Abstracts
{
    /// <summary>
    /// Adresy, pod które potwierdza się dostawcy zeskanowane dostawy, zapisane dla dostawcy i filii.
    /// </summary>
    public interface IConfirmDeliveryOnlineService
    {
        string GetEndpoints(int contractorId, int branchId);

        void SaveEndpoints(string json, int contractorId, int branchId);
    }
}
