/*
 * Draws the metrics of the CVSS vector in the data-vector attribute of #cvss-chart as a bar chart.
 * Each metric's bar is the rank of its value from least to most severe, as a share of the most
 * severe value; a value not listed here is shown as 0.
 */
$(function () {
    var element = document.getElementById('cvss-chart');
    if (!element)
        return;

    var severityOrder = {
        AV: ['P', 'L', 'A', 'N'], AC: ['H', 'M', 'L'], PR: ['H', 'L', 'N'], UI: ['R', 'N'], S: ['U', 'C'],
        C: ['N', 'P', 'L', 'H', 'C'], I: ['N', 'P', 'L', 'H', 'C'], A: ['N', 'P', 'L', 'H', 'C'],
        Au: ['M', 'S', 'N']
    };
    var names = [], values = [];
    element.getAttribute('data-vector').split('/').forEach(function (part) {
        var pair = part.split(':');
        var order = severityOrder[pair[0]];
        if (pair.length !== 2 || !order)
            return;
        names.push(pair[0] + ':' + pair[1]);
        values.push(Math.round(100 * Math.max(order.indexOf(pair[1]), 0) / (order.length - 1)));
    });

    new ApexCharts(element, {
        chart: { type: 'bar', height: 300 },
        series: [{ name: 'Severity', data: values }],
        xaxis: { categories: names },
        yaxis: { max: 100 }
    }).render();
});
