/*
 * The satisfaction survey's view model, opened by the home tile and the certificate page. Only
 * the type stands here so the pages that open it build; issue 10 gives it the survey.
 */
namespace _TALLEMEX.ViewModels
{
    public class SatisfacaoViewModel : BaseViewModel
    {
    }
}
