/*
 * Transforms each pair of a batch by passing TransformSourceQuantity to an SQThreadExecuter, after
 * the PrepareForTransform hook, which does nothing unless overridden.
 */
namespace JaldeMex.ETL.Core
{
    public abstract class SQThreadTransformTask : TransformTask
    {
        protected abstract void TransformSourceQuantity(SQData pair);

        protected sealed override void Transform(TaskData data)
        {
            PrepareForTransform();
            SQThreadExecuter sqThreadExecuter = new SQThreadExecuter(data, new SQMethod(TransformSourceQuantity), this);
            sqThreadExecuter.ProcessAll();
        }

        protected virtual void PrepareForTransform()
        {
        }
    }
}
