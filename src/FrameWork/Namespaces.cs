// The framework's stage and UI parts; TestMain and FPSDisplay name them in using lines only.
namespace FrameWork.Stage
{
}

namespace FrameWork.UI
{
}
