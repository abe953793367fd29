/*
 * Decides whether a new document may go out under the contractor's logistic minimum. It loads the
 * contractor and asks the validator whether a minimum applies. It then sums the net values of
 * unshipped documents dated from the minimum's creation date and compares that sum plus the new
 * document's value with the minimum.
 */
using System.Linq;
using SelroTro.MotoDB.LogisticMinimum.Models;

namespace SelroTro.MotoDB.LogisticMinimum.Service
{
    /// <summary>
    /// Minimum logistyczne: niewysłane dokumenty kontrahenta od daty minimum razem z nowym dokumentem muszą osiągnąć jego wartość.
    /// </summary>
    public class LogisticMinService
    {
        private readonly MLContractorHandler _kontrahenci;
        private readonly ContractorValidatorService _walidator;
        private readonly MLDocumentsHandler _dokumenty;

        public LogisticMinService(MLContractorHandler handler, ContractorValidatorService validator, MLDocumentsHandler documents)
        {
            _kontrahenci = handler;
            _walidator = validator;
            _dokumenty = documents;
        }

        public MinLogicResponse CheckLogisticMinimum(MinLogicInput input)
        {
            var kontrahent = _kontrahenci.GetContractor(input.ContractorId);
            if (!_walidator.HasMinimum(kontrahent))
                return MinLogicResponse.NotRequired;
            // Variant number 0 is taken as the minimum, and the indexer throws
            // KeyNotFoundException when the contractor has no row with nr 0.
            var minimum = kontrahent.MinLogicDictionary[0];
            decimal wartosc = _dokumenty.GetUnshippedDocuments(input.ContractorId, minimum.CreateDate).Sum(d => d.NetValue) + input.DocumentValue;
            // Reaching the minimum exactly counts as possible, for example 400 already open plus
            // 100 new against a minimum of 500.
            return wartosc >= minimum.Value ? MinLogicResponse.Possible : MinLogicResponse.NotPossible;
        }
    }
}
